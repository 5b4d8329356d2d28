/*
 * Decides which customer characters may appear in the cafe, and spawns, seats and despawns them.
 * CustomerSpawnInterval picks a random gap between spawns from a time range chosen by the current
 * weather. FindSpawnableCharacters first checks the global switch and the cafe's orderable hours.
 * It then runs each character condition through EvaluateSpawnable, which checks customer type,
 * quest progress, reputation, an existing game object and the arrival table via
 * EvaluateSpawnableTime. SpawnAlreadyCustomers replays the hour before now in random interval
 * steps and seats one spawnable character per step while ExistCustomerOccupiableCafeSeat still
 * reports a free seat.
 */
using System.Collections.Generic;
using TimeSpan = System.TimeSpan;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// カスタマースポーンインターバルテーブル
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/CustomerSpawnInterval")]
    public class CustomerSpawnInterval : ScriptableObject
    {
        /// <summary>
        /// One interval range per weather; GetInterval reads only the slot that matches the current
        /// weather.
        /// </summary>
        public TimeSlot sunny;
        public TimeSlot cloudy;
        public TimeSlot rainy;
        public TimeSlot sunnyStrongWind;
        public TimeSlot cloudyStrongWind;
        public TimeSlot rainyStrongWind;

        /// <summary>
        /// 天気によって生成間隔を求める
        /// </summary>
        /// <returns>生成間隔</returns>
        public GameTime GetInterval()
        {
            WeatherType weatherType = Weather.Instance.CurrentWeather;
            TimeSlot slot = null;
            switch (weatherType)
            {
                case WeatherType.Sunny:
                    slot = sunny;
                    break;
                case WeatherType.Cloudy:
                    slot = cloudy;
                    break;
                case WeatherType.Rainy:
                    slot = rainy;
                    break;
                case WeatherType.SunnyStrongWind:
                    slot = sunnyStrongWind;
                    break;
                case WeatherType.CloudyStrongWind:
                    slot = cloudyStrongWind;
                    break;
                case WeatherType.RainyStrongWind:
                    slot = rainyStrongWind;
                    break;
            }

            // The slot bounds are reduced to whole seconds and drawn with Unity's integer
            // Random.Range, whose upper bound is exclusive, and the result is converted back to
            // ticks. A slot of 60 to 180 seconds yields 60 to 179 seconds, and equal bounds yield
            // exactly that bound.
            long startSec = slot.startTime.Ticks / TimeSpan.TicksPerSecond;
            long endSec = slot.endTime.Ticks / TimeSpan.TicksPerSecond;
            int spawnInterval = Random.Range((int)startSec, (int)endSec);
            return new GameTime(spawnInterval * TimeSpan.TicksPerSecond);
        }
    }

    /// <summary>
    /// カスタマーのスポーンに関する機能
    /// </summary>
    public class CustomerSpawner : SingletonMonoBehaviour<CustomerSpawner>
    {
        /// <summary>
        /// スポーン条件から除外するクエスト進行度の上限
        /// </summary>
        public static int ExclusionQuestProgressRequirement = -1;

        /// <summary>
        /// キャラクターの見た目の既定値の最大値
        /// </summary>
        public GameObject[] defaultCharacterHolders;

        /// <summary>
        /// プレイヤー話しかけた状態の会話絵の最大値
        /// </summary>
        public GameObject[] defaultDailyConversationPrefabs;

        /// <summary>
        /// カフェ注文許可開始時間
        /// </summary>
        public TimeSlot cafeOrderableTime;

        /// <summary>
        /// カフェからフィールドへ戻る終了時刻
        /// </summary>
        public TimeObject cafeToFieldEndTime;

        /// <summary>
        /// スポーン直後のカスタマーの状態
        /// </summary>
        public NpcState customerOrderStartState;

        /// <summary>
        /// カスタマーの生成プール
        /// </summary>
        public NpcPool pool;

        /// <summary>
        /// 座席
        /// </summary>
        public NpcNavigationGroup customerSeatGroup;

        /// <summary>
        /// スポーン間隔
        /// </summary>
        public CustomerSpawnInterval spawnInterval;

        /// <summary>
        /// カスタマー全般のスポーンをお休みするスイッチ
        /// </summary>
        public static bool EnableSpawnCustomer
        {
            get { return enableSpawnCustomer; }
            set { enableSpawnCustomer = value; }
        }
        /// <summary>
        /// Static, so one switch is shared by every CustomerSpawner; while it is false,
        /// FindSpawnableCharacters returns an empty list.
        /// </summary>
        private static bool enableSpawnCustomer = true;

        /// <summary>
        /// カフェ内の座席に座ることができる状態かどうか
        /// </summary>
        /// <returns>座れる場合はtrue</returns>
        public bool ExistCustomerOccupiableCafeSeat()
        {
            // Counts the seats in the group that the shared occupancy repository reports as
            // occupied.
            int occupiedSeat = 0;
            foreach (var p in customerSeatGroup.GetList())
            {
                if (OccupiablePointConditionRepository.Instance.Occupied(p))
                {
                    occupiedSeat++;
                }
            }

            // Capacity is the seat count, minus one while the current progress has a sojourn
            // customer. For example, 4 seats with a sojourn customer and 3 occupied gives 3 < 3,
            // which is false, so no free seat is reported.
            int cafeMaxSeatCount = customerSeatGroup.GetList().Count;
            if (SojournCustomerSpawner.Instance.ExistSojournCustomer())
            {
                cafeMaxSeatCount -= 1;
            }

            if (occupiedSeat < cafeMaxSeatCount)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 指定した時刻にスポーン可能なキャラクターを列挙する
        /// </summary>
        /// <param name="gameTime">基準となる時刻</param>
        /// <param name="cafeTravelTime">指定がある場合は時刻にこの値を足したスポーン可能なキャラクターを列挙する</param>
        /// <returns>スポーン可能なキャラクターのリスト</returns>
        /// <example>18:00に呼び出された場合、cafeTravelTimeが30分ならば18:30のスポーン可能キャラクターを列挙し、cafeTravelTimeがnullの場合は18:00のスポーン可能キャラクターを列挙する</example>
        public List<Character> FindSpawnableCharacters(System.TimeSpan gameTime, TimeObject cafeTravelTime = null)
        {
            var spawnableCharacters = new List<Character>();
            if (EnableSpawnCustomer == false)
            {
                return spawnableCharacters;
            }

            var ticks = gameTime.Ticks;

            // The orderable-hours check and every character check below use this shifted time, not
            // gameTime itself.
            if (cafeTravelTime != null) ticks += cafeTravelTime.Time.Ticks;

            var time = new System.TimeSpan(ticks);
            if (cafeOrderableTime.Within(time) == false)
            {
                return spawnableCharacters;
            }

            // Progress, reputation and the standard reputation for that progress are read once and
            // shared by every character evaluated in the loop.
            var characterConditions = CharacterConditionRepository.Instance.GetList();
            var questMainProgress = QuestConditionRepository.Instance.QuestMainProgress;
            var cafeReputation = CafeReputation.Instance.Reputation;
            var standerdReputation = CafeEvaluator.Instance.GetStandardReputation(questMainProgress).reputation;
            foreach (var characterCondition in characterConditions)
            {
                if (EvaluateSpawnable(characterCondition, questMainProgress, cafeReputation, standerdReputation, time))
                {
                    spawnableCharacters.Add(characterCondition.Character);
                }
            }

            return spawnableCharacters;
        }

        /// <summary>
        /// Gathers progress and reputation itself and evaluates at the current game time. Unlike
        /// FindSpawnableCharacters, it applies neither the orderable-hours check nor the global
        /// switch.
        /// </summary>
        public bool EvaluateSpawnable(CharacterCondition characterCondition)
        {
            var characterConditions = CharacterConditionRepository.Instance.GetList();
            var questMainProgress = QuestConditionRepository.Instance.QuestMainProgress;
            var cafeReputation = CafeReputation.Instance.Reputation;
            var standerdReputation = CafeEvaluator.Instance.GetStandardReputation(questMainProgress).reputation;
            return EvaluateSpawnable(characterCondition, questMainProgress, cafeReputation, standerdReputation, GameTimer.Instance.GameTime);
        }

        /// <summary>
        /// 指定したキャラクターがスポーン可能かどうか調べる
        /// </summary>
        /// <param name="characterConditoin">キャラクターアセット</param>
        /// <param name="questMainProgress">ゲームのクエストメイン進行度</param>
        /// <param name="cafeReputation">カフェレピュテーションの評価値</param>
        /// <param name="standerdReputation">現在の進行度の標準カフェレピュテーション評価値</param>
        /// <param name="gameTime">ゲーム時刻（オフセットは計算しない）</param>
        /// <returns>スポーン可能な場合はtrue</returns>
        public bool EvaluateSpawnable(CharacterCondition characterConditoin, int questMainProgress, float cafeReputation, float standerdReputation, System.TimeSpan gameTime)
        {
            var character = characterConditoin.Character;

            if (character.customerType.spawnable == false)
            {
                return false;
            }

            // Characters whose required progress is at or below the static exclusion threshold
            // never spawn; with the default of -1, this excludes requirements of -1 or lower.
            if (character.spawnRequirement.questMainProgress <= ExclusionQuestProgressRequirement)
            {
                return false;
            }

            // A character that already has a game object is not spawned a second time.
            if (character.GetGameObject() != null)
            {
                return false;
            }

            if (character.spawnRequirement.questMainProgress > questMainProgress)
            {
                return false;
            }

            if (character.spawnRequirement.reputation > cafeReputation)
            {
                return false;
            }

            // Beyond the absolute requirement, reputation must also reach a fraction of the
            // standard for the current progress: a standard of 100 with a rate of 0.8 needs at
            // least 80.
            if (cafeReputation < standerdReputation * character.customerType.spawnRequirementReputationRate)
            {
                return false;
            }

            const long SpawnSpanTicks = 3600L * System.TimeSpan.TicksPerSecond;

            if (EvaluateSpawnableTime(character.spawnRequirement.cafeArrivalTimes, gameTime) == false)
            {
                return false;
            }

            // Cooldown of one hour after the character's last cafe arrival, compared in full ticks
            // rather than time of day: an arrival at 10:00 blocks spawning until 11:00.
            var lastArrivalTicks = characterConditoin.CafeArrivalTime.Ticks + SpawnSpanTicks;

            if (gameTime.Ticks < lastArrivalTicks)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 現状の時刻がスポーンテーブルに載っている時刻かどうか検証する
        /// </summary>
        /// <param name="cafeArrivalTimes">来店時刻のテーブル</param>
        /// <param name="gameTime">ゲーム時刻</param>
        /// <returns>テーブルが空か、いずれかの来店時刻から1時間以内ならtrue</returns>
        public bool EvaluateSpawnableTime(List<GameTime> cafeArrivalTimes, System.TimeSpan gameTime)
        {
            const long SpawnSpanTicks = 3600L * System.TimeSpan.TicksPerSecond;

            // An empty arrival table places no restriction on time.
            if (cafeArrivalTimes.Count == 0)
            {
                return true;
            }

            // Game time is reduced to time of day, so the table repeats every day, and each entry
            // opens a one-hour window from t up to, but not including, t plus one hour. With an
            // entry at 18:00, 18:30 on any day passes and 19:00 fails.
            var dayTime = new System.TimeSpan(gameTime.Ticks % (System.TimeSpan.TicksPerSecond * 60 * 60 * 24));

            foreach (var t in cafeArrivalTimes)
            {
                if (t.Ticks <= dayTime.Ticks && dayTime.Ticks < t.Ticks + SpawnSpanTicks)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a customer NPC. Where the character defines no holder or conversation prefab, a
        /// random entry is taken from the singleton's default arrays, which must then be non-empty.
        /// </summary>
        public GameObject SpawnCustomer(NpcPool npcPool, Character character, NpcNavigationPoint spawnPoint, string behaviorTreeName, NpcState state)
        {
            var holderObj = character.GetCurrentHolder();
            if (holderObj == null)
            {
                var index = Random.Range(0, CustomerSpawner.Instance.defaultCharacterHolders.Length);
                holderObj = CustomerSpawner.Instance.defaultCharacterHolders[index];
            }

            var dailyConversationPrefab = character.dailyConversationPrefab;
            if (dailyConversationPrefab == null)
            {
                var index = Random.Range(0, CustomerSpawner.Instance.defaultDailyConversationPrefabs.Length);
                dailyConversationPrefab = CustomerSpawner.Instance.defaultDailyConversationPrefabs[index];
            }

            var customerObj = CharacterNpcSpawnService.Spawn(npcPool, character, spawnPoint, behaviorTreeName, state, holderObj, dailyConversationPrefab);
            return customerObj;
        }

        /// <summary>
        /// Returns a customer object to the pool after destroying its conversation object and
        /// clearing its character reference. Objects without an Npc component are only logged.
        /// </summary>
        public void DespawnCustomer(NpcPool npcPool, GameObject customerObject)
        {
            var npc = customerObject.GetComponent<Npc>();
            if (npc == null)
            {
                Debug.LogError("DespawnCustomer NPCでなないオブジェクトを破棄しようとした？ " + customerObject.name);
                return;
            }

            var ct = customerObject.GetComponent<ConversationTrigger>();
            if (ct != null)
            {
                ct.DestroyConversationObject();
            }

            npc.character = null;

            NpcSystem.Despawn(npc, npcPool);
        }

        /// <summary>
        /// 一日のゲーム開始時間から現在時刻を求めてキャラクターを出現させる
        /// </summary>
        public void SpawnAlreadyCustomers()
        {
            var time = GameTimer.Instance.GameTime;
            if (cafeOrderableTime.Within(time) == false)
            {
                return;
            }

            // Works in time-of-day ticks: end starts one hour before now and grows by random
            // intervals until it reaches start. At 19:00, for example, it samples 18:00, then
            // 18:00 plus an interval, and so on, asking each time which characters would have been
            // spawnable.
            var start = time.Ticks % (86400L * System.TimeSpan.TicksPerSecond);
            var end = start - (3600L * System.TimeSpan.TicksPerSecond);

            while (end < start)
            {
                var spawnable = CustomerSpawner.Instance.FindSpawnableCharacters(new System.TimeSpan(end));

                var interval = spawnInterval.GetInterval();
                // A zero interval would never advance end, so the loop stops instead.
                if (interval.Ticks == 0)
                {
                    break;
                }

                // Advanced before the empty-list continue, so every pass moves forward.
                end += interval.Ticks;

                if (spawnable.Count == 0)
                {
                    continue;
                }

                var selectIndex = UnityEngine.Random.Range(0, spawnable.Count);
                var c = spawnable[selectIndex];

                // Once no seat is free, the whole replay ends rather than only this step.
                if (ExistCustomerOccupiableCafeSeat() == false)
                {
                    return;
                }

                // If no unoccupied point is found, this step spawns nothing and the next step is
                // tried.
                var navPoint = customerSeatGroup.FindUnoccupiedObject();
                if (navPoint == null)
                {
                    continue;
                }

                // The customer starts in the order-start state and claims the seat it spawned on
                // through OccupyService.
                var npcObj = CustomerSpawner.Instance.SpawnCustomer(pool, c, navPoint, "Customer", customerOrderStartState);

                var occupier = npcObj.GetComponent<Occupier>();
                OccupyService.TryOccupy(occupier, navPoint);
            }
        }
    }
}
