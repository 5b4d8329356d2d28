/*
 * Tracks the fruit at one field drop point as two counts, one the player picks from and one the
 * dragon eats from, plus a game-time stopwatch that restarts when a count runs out. Each pick
 * lowers a count by one. At zero, the player's pick restarts the stopwatch only at trees, and the
 * dragon's only at grass and holes. The spawn methods refill only when the count they check is
 * empty and the stopwatch shows either a zero span or at least respawnHour hours elapsed. Saving
 * keeps the reference, both counts and the stopwatch ticks.
 */
using UnityEngine;
using System;

namespace BRIMELIN
{
    [Serializable]
    public class FieldDropItemCondition : ISavedataSerializer
    {
        //-------------------------------------------------
        // Inspector Settings.
        //-------------------------------------------------
        [SerializeField]
        FieldDropItemSpawnPoint spawnPoint;
        [SerializeField]
        int spawnFruitsCounttForPlayer;
        [SerializeField]
        int spawnFruitsCounttForDragon;
        /// <summary>
        /// Its LastTimeSpan decides respawn: zero lets the spawn methods refill at once, and
        /// otherwise they wait until Elapsed reaches respawnHour hours.
        /// </summary>
        [SerializeField]
        GameTimeStopwatch emptyStopwatch;

        // UseFieldObjectRespawn専用.
        [SerializeField]
        int  fixedSpawnNum;
        /// <summary>
        /// A fixedSpawnNum above zero replaces every random spawn count. A fixedSpawnHour from 0 to
        /// 23 changes how ResetStopwatch restarts the stopwatch, and the default -1 turns that off.
        /// OnSave and OnLoad touch neither value, so both keep their serialized values.
        /// </summary>
        [SerializeField]
        int  fixedSpawnHour = -1;
        // EOF UseFieldObjectRespawn専用.


        //-------------------------------------------------
        // Runtime Variables.
        //-------------------------------------------------
		// なし.

        //-------------------------------------------------
        // Methods.
        //-------------------------------------------------
        public FieldDropItemCondition()
        {
            this.emptyStopwatch = new GameTimeStopwatch();

            this.spawnFruitsCounttForPlayer = 0;
            this.spawnFruitsCounttForDragon = 0;
        }

		public FieldDropItemSpawnPoint.DropperType DropperType
		{
            // Reads through spawnPoint, so a pick that empties a count needs spawnPoint to be set.
            get { return this.spawnPoint.dropperType; }
		}

        public FieldDropItemSpawnPoint SpawnPoint { get { return spawnPoint;  } set { spawnPoint = value; } }

        // UseFieldObjectRespawn専用
        public int FixedSpawnHour
        {
            get { return fixedSpawnHour; }
            set { fixedSpawnHour = value; }
        }

        /// <summary>
        /// Only exactly zero counts as empty. The pick methods clamp at zero, so they never push a
        /// count below it.
        /// </summary>
        public bool IsEmptyFruitsForPlayer()
        {
            // 果実の残数.
            bool isEmptyFruits = (this.spawnFruitsCounttForPlayer == 0) ? true : false;
            return isEmptyFruits;
        }

        public bool IsEmptyFruitsForDragon()
        {
            // 果実の残数.
            bool isEmptyFruits = (this.spawnFruitsCounttForDragon == 0) ? true : false;
            return isEmptyFruits;
        }

        public void PickFruitsForPlayer()
        {
            // すでに果実がない場合.
            if (IsEmptyFruitsForPlayer()) {
                return;
            }

            // 採取したので、果実数を減らす.
            this.spawnFruitsCounttForPlayer = Math.Max(this.spawnFruitsCounttForPlayer - 1, 0);

            // 果実がなくなった.
            if (IsEmptyFruitsForPlayer()) {
                // 時間計測を開始する.
                switch (DropperType)
                {
                    // 木.
                    case FieldDropItemSpawnPoint.DropperType.kTree:
                        // When the player picks the last fruit from a tree, the stopwatch
                        // restarts. At grass and holes, the player's last pick leaves the
                        // stopwatch as it was.
                        ResetStopwatch();
                        break;
                    // 草.
                    case FieldDropItemSpawnPoint.DropperType.kGrass:
                        // NOP
                        break;
                    // 穴.
                    case FieldDropItemSpawnPoint.DropperType.kHole:
                        // NOP
                        break;
                    // Reached by kNone, the spawn point's default type.
                    default:
                        // 未対応なので何もしない.
                        break;
                }
            }
        }

        public void PickFruitsForDragon()
        {
            // すでに果実がない場合.
            if (IsEmptyFruitsForDragon())
            {
                return;
            }

            // 採取したので、果実数を減らす.
            this.spawnFruitsCounttForDragon = Math.Max(this.spawnFruitsCounttForDragon - 1, 0);

            // 果実がなくなった.
            if (IsEmptyFruitsForDragon())
            {
                // 時間計測を開始する.
                switch (DropperType)
                {
                    // 木.
                    case FieldDropItemSpawnPoint.DropperType.kTree:
                        // 弋生用の果実は、リスポーンしない.
                        break;
                    // 草.
                    case FieldDropItemSpawnPoint.DropperType.kGrass:
                    // 穴.
                    case FieldDropItemSpawnPoint.DropperType.kHole:
                        // Grass and holes restart the stopwatch when the dragon empties them, the
                        // reverse of the player's case.
                        ResetStopwatch();
                        break;
                    default:
                        // 未対応なので何もしない.
                        break;
                }
            }
        }

		/// <summary>
		/// Refills both counts but checks only the player's count, so an empty player count also
		/// replaces any fruit the dragon still has. One is added to each max because the int
		/// Random.Range excludes its upper bound; min 1 and max 3 give 1, 2 or 3.
		/// </summary>
		public void SpawnFruitsForPlayerAndDragon(int playerSpawnNumMin, int playerSpawnNumMax, int dragonSpawnNumMin, int dragonSpawnNumMax)
		{
			// もし、果実が存在していれば何もしない.
			if (this.spawnFruitsCounttForPlayer > 0) {
				return;
			}
			// もし、前回果実消失から一定時間が経過しているか計測する.
			FoodstuffSpawnPoint foodStuffSpawnPoint = this.spawnPoint.spawnPoint;
            // With respawnHour 12, 11.9 elapsed hours returns early and 12 hours spawns.
            if (this.emptyStopwatch.LastTimeSpan != TimeSpan.Zero) {
                // もし、一定時間が経過していなければ何もしない.
                if (this.emptyStopwatch.Elapsed().TotalHours < foodStuffSpawnPoint.respawnHour) {
                    return;
                }
            }

            // 果実をリスポーンする.
            this.spawnFruitsCounttForPlayer = fixedSpawnNum<=0?
                                            UnityEngine.Random.Range(playerSpawnNumMin, playerSpawnNumMax + 1):fixedSpawnNum;
            this.spawnFruitsCounttForDragon = fixedSpawnNum<=0?
                                            UnityEngine.Random.Range(dragonSpawnNumMin, dragonSpawnNumMax + 1):fixedSpawnNum;
        }

        /// <summary>
        /// Checks only the dragon's count. A refill here sets the player's count to zero, so
        /// afterwards only the dragon has fruit.
        /// </summary>
        public void SpawnFruitsForDragon(int dragonSpawnNumMin, int dragonSpawnNumMax)
        {
            // もし、果実が存在していれば何もしない.
            if (this.spawnFruitsCounttForDragon > 0)
            {
                return;
            }
            // もし、前回果実消失から一定時間が経過しているか計測する.
            FoodstuffSpawnPoint foodStuffSpawnPoint = this.spawnPoint.spawnPoint;
            if (this.emptyStopwatch.LastTimeSpan != TimeSpan.Zero)
            {
                // もし、一定時間が経過していなければ何もしない.
                if (this.emptyStopwatch.Elapsed().TotalHours < foodStuffSpawnPoint.respawnHour)
                {
                    return;
                }
            }

            // 果実をリスポーンする.
            this.spawnFruitsCounttForPlayer = 0;
            this.spawnFruitsCounttForDragon = fixedSpawnNum<=0?
                                            UnityEngine.Random.Range(dragonSpawnNumMin, dragonSpawnNumMax + 1):fixedSpawnNum;
        }

        /// <summary>
        /// A fixed hour from 0 to 23 resets the stopwatch to that hour of the current game day; for
        /// example, day 5 and hour 6 give 5 days 6 hours. Any other value, such as the default -1,
        /// calls the plain Reset.
        /// </summary>
        private void ResetStopwatch( )
        {
            if (0 <= FixedSpawnHour && FixedSpawnHour < 24)
            {
                var currentDays = GameTimer.Instance.GameTime.Days;
                this.emptyStopwatch.Reset(new TimeSpan(currentDays, FixedSpawnHour, 0, 0));
            }
            else
            {
                this.emptyStopwatch.Reset();
            }
        }

        /* Serialization/Deserialization. */
        public Savedata OnSave()
        {
            var savedata = new FieldDropItemConditionSavedata();
            Savedata.SaveReference(out savedata.spawnPoint, this.spawnPoint);
            savedata.spawnFruitsCounttForPlayer = this.spawnFruitsCounttForPlayer;
            savedata.spawnFruitsCounttForDragon = this.spawnFruitsCounttForDragon;
            // Only the stopwatch's LastTimeSpan is saved, as ticks, and OnLoad rebuilds the
            // stopwatch with Reset on a TimeSpan of those ticks.
            savedata.emptyStopwatchTicks        = this.emptyStopwatch.LastTimeSpan.Ticks;
            return savedata;
        }

        public void OnLoad(Savedata ld)
        {
            // ld must be a FieldDropItemConditionSavedata; any other type makes the as-cast null,
            // and the next line throws.
            FieldDropItemConditionSavedata savedata = ld as FieldDropItemConditionSavedata;

            Savedata.LoadReference(out this.spawnPoint, savedata.spawnPoint);

            this.spawnFruitsCounttForPlayer = savedata.spawnFruitsCounttForPlayer;
            this.spawnFruitsCounttForDragon = savedata.spawnFruitsCounttForDragon;
            this.emptyStopwatch.Reset(new TimeSpan(savedata.emptyStopwatchTicks));
        }

        public Type GetSavedataType()
        {
            return typeof(FieldDropItemConditionSavedata);
        }
    }
}
