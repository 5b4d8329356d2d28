/*
 * Keeps one animal's saved state: its spawn point asset, whether it is tamed and for how many day
 * updates, and a game-time stopwatch that spaces out item drops. CheckDropItemTimeSpan compares
 * the stopwatch with the respawnHour of the spawn point's foodstuff spawn point.
 * ResetDropItemStopWatch restarts the stopwatch after a drop. UpdateTamedDays counts tamed days
 * and ends the tame once the spawn point's limit is passed. OnSave and OnLoad carry the reference,
 * the tame flag, the day count and the stopwatch ticks through AnimalConditionSavedata.
 */
using UnityEngine;
using System;

namespace BRIMELIN
{
    [Serializable]
    public class AnimalCondition : ISavedataSerializer
    {
        //-------------------------------------------------
        // Inspector settings.
        //-------------------------------------------------
        [SerializeField] private AnimalSpawnPoint spawnPoint;
        [SerializeField] private bool isTamed;
        [SerializeField] private int tamedDays;

        [SerializeField] private GameTimeStopwatch stopWatch;

        //-------------------------------------------------
        // Runtime variables.
        //-------------------------------------------------
        bool isTamedParmanently;
        /// <summary>
        /// Neither isTamedParmanently nor isSpawned is saved or loaded, so OnLoad leaves both as
        /// they were.
        /// </summary>
        bool isSpawned;

        //-------------------------------------------------
        // Methods.
        //-------------------------------------------------
        public AnimalCondition()
        {
            // The stopwatch is created here so that the drop check and OnLoad can use it before
            // any data is loaded.
            stopWatch = new GameTimeStopwatch();
        }

        public AnimalSpawnPoint SpawnPoint { get { return spawnPoint; } set { spawnPoint = value; } }
        public bool IsTamed { get { return isTamed; } set { isTamed = value; } }
        public int TamedDays { get { return tamedDays; } }
        public bool IsTamedParmanently { set { isTamedParmanently = value; } }
        public bool IsSpawned { get { return isSpawned; } set { isSpawned = value; } }


        public bool CheckDropItemTimeSpan()
        {
            // A zero LastTimeSpan skips the wait and allows a drop at once. Otherwise, with
            // respawnHour 6, 5.5 elapsed hours returns false and 6 returns true.
            if (stopWatch.LastTimeSpan != TimeSpan.Zero)
            {
                FoodstuffSpawnPoint foodStuffSpawnPoint = spawnPoint.spawnPoint;
                if (stopWatch.Elapsed().TotalHours < foodStuffSpawnPoint.respawnHour)
                {
                    return false;
                }
            }
            return true;
        }

        public void ResetDropItemStopWatch()
        {
            stopWatch.Reset();
        }

        public void UpdateTamedDays()
        {
            if (isTamedParmanently)
                return;

            if (!isTamed)
                return;

            tamedDays++;

            // With spawnPoint.tamedDays 3, the first three calls leave the count at 1, 2 and 3.
            // The fourth call resets it to 0 and untames the animal.
            if (tamedDays > spawnPoint.tamedDays)
            {
                tamedDays = 0;
                isTamed = false;
            }
        }

        /* Serialization/Deserialization. */
        public Savedata OnSave()
        {
            var savedata = new AnimalConditionSavedata();
            Savedata.SaveReference(out savedata.spawnPoint, this.spawnPoint);
            savedata.isTamed = this.isTamed;
            savedata.tamedDays = this.tamedDays;
            savedata.stopWatchTicks = this.stopWatch.LastTimeSpan.Ticks;
            return savedata;
        }

        public void OnLoad(Savedata ld)
        {
            AnimalConditionSavedata savedata = ld as AnimalConditionSavedata;

            Savedata.LoadReference(out this.spawnPoint, savedata.spawnPoint);

            this.isTamed = savedata.isTamed;
            this.tamedDays = savedata.tamedDays;
            this.stopWatch.Reset(new TimeSpan(savedata.stopWatchTicks));
        }

        public Type GetSavedataType()
        {
            return typeof(AnimalConditionSavedata);
        }
    }
}
