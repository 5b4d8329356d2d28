/*
 * Keeps one shared record of the player's dragon: health, stamina, growth limits, emotion, body
 * colour drift, equipment and the selected dragon slot, and saves and restores it through
 * ISavedataSerializer. Start resets everything with NewGame and hooks the conversation-end and
 * scene-unload events. Update then advances the record on GameTimer's game clock, with daily
 * growth at 6:00, a health drain every three game hours, random emotion swings and a riding cost.
 * Callers feed it through EatFood, ExecuteDragonAction, Communication and the health and stamina
 * methods. The per-phase tables are indexed by currentDragonPhase, which SelectDragon takes from
 * the chosen slot's DragonAIController.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
    /// <summary>
    /// ドラゴンのステータス管理
    /// </summary>
    public class DragonStatus : SingletonMonoBehaviour<DragonStatus> , ISavedataSerializer
    {
        public enum EmotionType
        {
            Normal // 普通
            ,Joy // 喜怒哀楽
            ,Angry
            ,Sad
        }
        /// <summary>
        /// The setter restamps both emotion timers, so Update's ten-minute roll and one-hour
        /// reversion restart from the change; NewGame and OnLoad write the field directly and skip
        /// this.
        /// </summary>
        public EmotionType Emotion
        {
            get
            {
                return emotion;
            }
            set
            {
                emotion = value;
                emotionPreviousTime = GameTimer.Instance.GameTime; // 感情の経過時間を設定
                emotionPreviousTime2 = GameTimer.Instance.GameTime; // 感情の経過時間を設定
            }
        }
        [SerializeField]
        private EmotionType emotion;

        /// <summary>
        /// DecHealth sets this exactly when health reaches 0 and clears it when health is above 0;
        /// ResetHealth also clears it.
        /// </summary>
        [SerializeField]
        private bool isTired;
        [SerializeField]
        private int health;
        [SerializeField]
        private float stamina;

        [SerializeField] 
        private bool isDebugNotTired;

        /// <summary>
        /// The debug flag hides the stored value, so IsTired reads false while DebugNotTired is
        /// active, whatever health is.
        /// </summary>
        public bool IsTired
        {
            get
            {
                if (isDebugNotTired)
                {
                    return false;
                }
                return isTired;
            }
        }

        public enum DragonPhase
        {
            Baby, Boy, Young,Adult, Num
        }

        /// <summary>
        /// Entry i is a range of main-quest progress that selects dragon slot i in
        /// ChoiceDragonForMainProgress; when several ranges contain the progress the last matching
        /// entry wins, and a match at index 5 or higher yields no slot.
        /// </summary>
        [SerializeField]
        [Header("進行度におけるドラゴンの成長度 / 範囲被り時は後方")]
        private ProgressRange[] daragonPhaseRange;
        /// <summary>
        /// Indexes the four-entry per-phase arrays below, from Baby 0 to Adult 3; Num is a count
        /// and lies outside them.
        /// </summary>
        private DragonPhase currentDragonPhase;

        private static readonly int dragonSlotNum = 5;
        /// <summary>
        /// Five slots, filled through the Dragons property; a slot may be null, and selectDragon
        /// picks the current one.
        /// </summary>
        private GameObject[] dragons = new GameObject[dragonSlotNum];

        public GameObject[] Dragons
        {
            get
            {
                return dragons;
            }
            set
            {
                dragons = value;
            }
        }

        /// <summary>
        /// Returns whatever sits in the selected slot, which is null for an empty slot.
        /// </summary>
        public GameObject GetCurrentDragon()
        {
            return dragons[selectDragon];
        }

        public DragonAIController GetCurrentDragonAIController()
        {
            // An empty slot yields null instead of calling GetComponent on a missing object.
            if (dragons[selectDragon] == null)
            {
                return null;
            }
            var result = dragons[selectDragon].GetComponent<DragonAIController>();
            return result;
        }

        public void ResetDragons()
        {
            // Unity's object truth test skips empty and already destroyed slots; each live one is
            // destroyed and set to null so later checks see it as empty.
            for (int i = 0; i < dragons.Length; i++)
            {
                if (dragons[i])
                {
                    GameObject.Destroy(dragons[i]);
                    dragons[i] = null;
                }
            }
        }

        public DragonPhase CurrentDragonPhase
        {
            get
            {
                return currentDragonPhase;
            }
        }

        private bool isRequestDragonChange;
        /// <summary>
        /// ドラゴンチェンジのリクエスト
        /// </summary>
        public bool IsRequestDragonChange
        {
            get
            {
                return isRequestDragonChange;
            }
            set
            {
                isRequestDragonChange = value;
            }
        }

        private int requestDragonChangeIndex;
        public int RequestDragonChangeIndex
        {
            get
            {
                return requestDragonChangeIndex;
            }
            set
            {
                requestDragonChangeIndex = value;
            }
        }

        // index優先
        public int SelectDragon
        {
            set
            {
                // The value is not range-checked, so anything outside 0 to 4 throws on the slot
                // lookup below.
                selectDragon = value;
                // With an occupied slot the phase comes from that dragon's controller; an empty
                // slot keeps the previous phase.
                if (dragons[selectDragon])
                {
                    this.currentDragonPhase = dragons[selectDragon].GetComponent<DragonAIController>().Phase;
                }
                var phase = (int)this.currentDragonPhase;
                // Each clamp only raises a stat to the new phase's floor and never lowers it,
                // because the upper bound is the larger of the current value and the phase cap.
                // Example for Young (2): healthMax 90 becomes Clamp(90, 100, 150) = 100, while
                // physicalAbility 450 stays Clamp(450, 100, 450) = 450.
                healthMax = Mathf.Clamp(healthMax, healthStatusBase[phase], Mathf.Max(healthMax, healthStatusMax[phase]));
                // Health is then kept within the possibly raised ceiling.
                health = Mathf.Clamp(health, 0, healthMax);
                var MAX = statusMax[phase];
                var BASE = statusBase[phase];
                physicalAbility = Mathf.Clamp(physicalAbility, BASE, Mathf.Max(physicalAbility, MAX));
                staminaMax = Mathf.Clamp(staminaMax, BASE, Mathf.Max(staminaMax, MAX));
            }
            get
            {
                return selectDragon;
            }
        }
        
        /// <summary>
        /// Steps to the next slot and wraps from 4 back to 0, going through the SelectDragon setter
        /// so the phase and stat clamps apply.
        /// </summary>
        public void AddSelectDragon()
        {
            var index = SelectDragon;
            index++;
            if(index >= dragons.Length)
            {
                index = 0;
            }
            SelectDragon = index;
        }

        private bool isRide;
        public bool IsRide
        {
            get
            {
                return isRide;
            }
            set
            {
                isRide = value;
            }
        }

        private bool isSleep;
        public bool IsSleep
        {
            get
            {
                return isSleep;
            }
            set
            {
                isSleep = value;
            }
        }

        private bool isDive;
        public bool IsDive
        {
            get
            {
                return isDive;
            }
            set
            {
                isDive = value;
            }
        }

        private bool isDishGetApproach;
        public bool IsDishGetApproach
        {
            get
            {
                return isDishGetApproach;
            }
            set
            {
                isDishGetApproach = value;
            }
        }

        /// <summary>
        /// Per-phase bounds for physicalAbility and staminaMax: statusBase is the floor
        /// SelectDragon applies and statusMax the cap that growth stops at.
        /// </summary>
        [SerializeField]
        private int[] statusMax = new int[] { 5, 80, 400, 999 };
        [SerializeField]
        private int[] statusBase = new int[] { 0, 10, 100, 500 };
        /// <summary>
        /// Per-phase floor and cap for healthMax; SelectDragon raises it to at least
        /// healthStatusBase and DragonGrows stops at healthStatusMax.
        /// </summary>
        [SerializeField]
        private int[] healthStatusBase = new int[] { 50, 80, 100, 150 };
        [SerializeField]
        private int[] healthStatusMax = new int[] { 80, 100, 150, 300 };
        [SerializeField]
        private int healthMax;
        [SerializeField]
        private int physicalAbility;

        public int PhysicalAbility
        {
            get { return physicalAbility; }
        }

        /// <summary>
        /// Per-phase values returned by GetFlyNeedStamina and GetStaminaAutotherapy; Baby and Boy
        /// get 0 for both.
        /// </summary>
        [SerializeField]
        private float[] flyNeedStamina = new float[] { 0f, 0f, 20f, 20f };
		[SerializeField]
		private float[] staminaAutotherapy = new float[] { 0, 0, 4, 6};
		/// <summary>
		/// -1 marks phases where ExecuteDragonAction does not count wing actions; otherwise it is
		/// the count DragonGrows needs before adding staminaGrowValue.
		/// </summary>
		[SerializeField]
        private int[] wingActCountMax = new int[] { -1, -1, 1, 1 };
        /// <summary>
        /// Meals counted by EatFood that DragonGrows needs before adding healthGrowValue to
        /// healthMax.
        /// </summary>
        [SerializeField]
        private int[] eatCountMax = new int[] { 1, 2, 3, 4 };
        /// <summary>
        /// A value of 0 or below blocks stamina growth in DragonGrows, so Baby and Boy never gain
        /// staminaMax this way.
        /// </summary>
        [SerializeField]
        private int[] staminaGrowValue = new int[] { -1, -1, 1, 2};
        [SerializeField]
        private int[] healthGrowValue = new int[] { 1, 1, 1, 1};
		/// <summary>
		/// EatFood indexes this by rank - 1, so meal ranks 1 to 15 heal 5 to 75; a rank above 15 is
		/// outside the array.
		/// </summary>
		[SerializeField]
		private int[] healthRecoveryAmount = new int[] { 5, 10, 15, 20,25,30,35,40,45,50,55,60,65,70,75 };
		[SerializeField]
		private int staminaMax;
        [SerializeField]
        private int communicationLevel;

        private int wingActCount;
        private int eatCount;
        private int selectDragon;

        private int currentHeadEquipment = -1;
        private int currentNeckEquipment = -1;
        private int startBodyColor;
        private int currentBodyColor;
        /// <summary>
        /// The colour id that eating moves; StoreBodyColor and ChangeBodyColor step it, while this
        /// class only stores, resets and saves startBodyColor and currentBodyColor.
        /// </summary>
        private int nextBodyColor;
        public int CurrentHeadEquipment
        {
            get
            {
                return currentHeadEquipment;
            }
            set
            {
                currentHeadEquipment = value;
            }
        }

        public int CurrentNeckEquipment
        {
            get
            {
                return currentNeckEquipment;
            }
            set
            {
                currentNeckEquipment = value;
            }
        }
        public int StartBodyColor
        {
            get
            {
                return startBodyColor;
            }
            set
            {
                startBodyColor = value;
            }
        }
        public int CurrentBodyColor
        {
            get
            {
                return currentBodyColor;
            }
            set
            {
                currentBodyColor = value;
            }
        }
        public int NextBodyColor
        {
            get
            {
                return nextBodyColor;
            }
            set
            {
                nextBodyColor = value;
            }
        }

        /// <summary>
        /// One accumulator per primary colour, indexed by BodyPrimaryColor from Red 0 to White 4;
        /// StoreBodyColor raises and decays the entries.
        /// </summary>
        private int[] bodyColorStorage = new int[(int)BodyPrimaryColor.Num]; 
        public int[] BodyColorStrage
        {
            get
            {
                return bodyColorStorage;
            }
        }

        /// <summary>
        /// Sum of meal ranks since NewGame or ResetTotalEatFoodRank, read by
        /// CalculateDragonManureSpawnCount.
        /// </summary>
        private int totalEatFoodRank;

        public enum BodyPrimaryColor
        {
            None = -1,
            Red = 0,
            Blue,
            Green,
            Black,
            White,
            Num,
        }
        /// <summary>
        /// Positions on the body colour id scale: Red, Blue and Green sit on a loop of LoopColorMax
        /// (18) ids, 0 to 17, that ChangeBodyColor walks around. Black 18 and White 19 lie outside
        /// the loop and are reached only by direct jumps.
        /// </summary>
        public enum BodyPrimaryColorId
        {
            Red = 0,
            Blue = 6,
            Green = 11,
            Black = 18,
            White = 19,
            Num = 20,
            LoopColorMax = 18
        }

        /// <summary>
        /// Rows are phases; the columns are the totalEatFoodRank thresholds for one, two and three
        /// spawns.
        /// </summary>
        private int[,] dragonManureSpawnCountTable = new int[,]
        {
            { 1,3,7 },
            { 1,12,25 },
            { 1,31,71 },
            { 1,61,121 }
        };
        public int CalculateDragonManureSpawnCount()
        {
            // The highest threshold is tried first. Example for Boy (row 1): a total of 12 fails
            // 25 but meets 12, giving 2, and a total of 0 gives 0.
            if (currentDragonPhase< 0 || currentDragonPhase > DragonPhase.Adult)
            {
                return 0;
            }
            int result = (int)currentDragonPhase;
            if(totalEatFoodRank >= dragonManureSpawnCountTable[result, 2])
            {
                return 3;
            }
            if(totalEatFoodRank >= dragonManureSpawnCountTable[result, 1])
            {
                return 2;
            }
            if(totalEatFoodRank >= dragonManureSpawnCountTable[result, 0])
            {
                return 1;
            }
            return 0;
        }
        public void ResetTotalEatFoodRank()
        {
            totalEatFoodRank = 0;
        }
        public enum EatFeedback
        {
            Happy,
            Joy,
            Discontent,
            Anger,
        }

        /// <summary>
        /// Rows are phases; the columns are the meal rank thresholds for Discontent, Joy and Happy,
        /// and any rank below the first is Anger.
        /// </summary>
        private int[,] eatFeedbackTable = new int[,]
        {
            { 1,1,2 },
            { 1,2,4 },
            { 1,4,8 },
            { 1,7,11 }
        };
        public EatFeedback CheckEatFeedback(int rank)
        {
            // Example for Young (row 2): rank 4 misses 8 but meets 4, giving Joy, and rank 0 gives
            // Anger. An out-of-range phase falls back to Joy.
            if (currentDragonPhase < 0 || currentDragonPhase > DragonPhase.Adult)
            {
                return EatFeedback.Joy;
            }
            var result = (int)currentDragonPhase;
            if (rank >= eatFeedbackTable[result, 2])
            {
                return EatFeedback.Happy;
            }
            if (rank >= eatFeedbackTable[result, 1])
            {
                return EatFeedback.Joy;
            }
            if (rank >= eatFeedbackTable[result, 0])
            {
                return EatFeedback.Discontent;
            }
            return EatFeedback.Anger;
        }
        /// <summary>
        /// True only when nextBodyColor already equals that colour's id; None never matches.
        /// </summary>
        private bool IsMatchColor(BodyPrimaryColor color)
        {
            if(color == BodyPrimaryColor.Red && nextBodyColor == (int)BodyPrimaryColorId.Red)
            {
                return true;
            }
            if(color == BodyPrimaryColor.Green && nextBodyColor == (int)BodyPrimaryColorId.Green)
            {
                return true;
            }
            if(color == BodyPrimaryColor.Blue && nextBodyColor == (int)BodyPrimaryColorId.Blue)
            {
                return true;
            }
            if(color == BodyPrimaryColor.Black && nextBodyColor == (int)BodyPrimaryColorId.Black)
            {
                return true;
            }
            if(color == BodyPrimaryColor.White && nextBodyColor == (int)BodyPrimaryColorId.White)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Moves nextBodyColor one step toward the target, or jumps straight to it when the target
        /// or the current colour is Black or White.
        /// </summary>
        private void ChangeBodyColor(BodyPrimaryColor targetColor)
        {
            // 白or黒からの変身
            var isBlackOrWhite = false;
            if(targetColor == BodyPrimaryColor.Black || targetColor == BodyPrimaryColor.White)
            {
                isBlackOrWhite = true;
            }
            else if(nextBodyColor == (int)BodyPrimaryColorId.Black || nextBodyColor == (int)BodyPrimaryColorId.White)
            {
                isBlackOrWhite = true;
            }
            if (isBlackOrWhite)
            {
                // 白と黒は一方通行で変身で進む
                switch (targetColor)
                {
                    case BodyPrimaryColor.Red:
                        nextBodyColor = (int)BodyPrimaryColorId.Red;
                        break;
                    case BodyPrimaryColor.Green:
                        nextBodyColor = (int)BodyPrimaryColorId.Green;
                        break;
                    case BodyPrimaryColor.Blue:
                        nextBodyColor = (int)BodyPrimaryColorId.Blue;
                        break;
                    case BodyPrimaryColor.Black:
                        nextBodyColor = (int)BodyPrimaryColorId.Black;
                        break;
                    case BodyPrimaryColor.White:
                        nextBodyColor = (int)BodyPrimaryColorId.White;
                        break;
                }
                return;
            }
            // 近い方に変身させる
            var foward = false;
            var lookColorIdMax = 9; // （例）7が最大値なら5～7は前回転方向に動く、1～3は後ろ回転方向に動く
            var primaryColorId = 0;
            // Black and White returned above, and StoreBodyColor never passes None, so only the
            // three loop colours need a target id here.
            switch (targetColor)
            {
                case BodyPrimaryColor.Red:
                    primaryColorId = (int)BodyPrimaryColorId.Red;
                    break;
                case BodyPrimaryColor.Blue:
                    primaryColorId = (int)BodyPrimaryColorId.Blue;
                    break;
                case BodyPrimaryColor.Green:
                    primaryColorId = (int)BodyPrimaryColorId.Green;
                    break;
            }
            // This is the distance from the target to the current id, wrapped into 0 to 17, and
            // above 9 the shorter way is forward. Red 0 toward Blue 6 gives Repeat(-6, 18) = 12,
            // so it steps to 1. Green 11 toward Blue gives 5, so it steps back to 10.
            var primaryColorLoop = Mathf.Repeat((float)nextBodyColor - primaryColorId, (float)BodyPrimaryColorId.LoopColorMax);
            if (primaryColorLoop > lookColorIdMax)
            {
                foward = true;
            }
            if (foward)
            {
                nextBodyColor++;
            }
            else
            {
                nextBodyColor--;
            }
            // Wraps the step around the loop, so stepping back from 0 gives 17 and stepping
            // forward from 17 gives 0.
            nextBodyColor = (int)Mathf.Repeat(nextBodyColor, (int)BodyPrimaryColorId.LoopColorMax);
        }
        /// <summary>
        /// Each meal adds 10 to the dish colour's accumulator and decays the others. Reaching 30
        /// for Red, Blue or Green, or 50 for Black or White, moves the body colour one step and
        /// empties that accumulator. Example: three Red dishes in a row give 10, 20, 30 and one
        /// step toward Red.
        /// </summary>
        private void StoreBodyColor(BodyPrimaryColor dishColor)
        {
            for(var i = 0; i < (int)BodyPrimaryColor.Num; i++)
            {
                var cur = (BodyPrimaryColor)i;
                // お皿の色とこれからなりたい色が異なる場合
                if (dishColor != cur)
                {
                    // Other colours lose half a dish's worth (5), and the opposite of a Black or
                    // White dish loses a full 10. A dish with no colour leaves them all untouched,
                    // and the result is floored at 0.
                    var resetStore = bodyColorStoraValue / 2;
                    if(dishColor == BodyPrimaryColor.White && cur == BodyPrimaryColor.Black || dishColor == BodyPrimaryColor.Black && cur == BodyPrimaryColor.White)
                    {
                        resetStore = bodyColorStoraValue;
                    }
                    else if(dishColor == BodyPrimaryColor.None)
                    {
                        resetStore = 0;
                    }
                    bodyColorStorage[i] -= resetStore; // 一定量、ドラゴン体色変化のストックを削る
                    bodyColorStorage[i] = Mathf.Max(bodyColorStorage[i], 0);
                    continue;
                }
                // A colour already reached gains nothing, so its accumulator does not keep rising.
                if (IsMatchColor(cur))
                {
                    // もうなりたい部分が変化し終わっている場合
                    continue;
                }
                bodyColorStorage[i] += bodyColorStoraValue;
                // 「赤、青、緑」色変化中は白と黒の影響を受けないように
                switch (cur)
                {
                    case BodyPrimaryColor.Red:
                    case BodyPrimaryColor.Blue:
                    case BodyPrimaryColor.Green:
                        if (bodyColorStorage[i] >= 30)
                        {
                            ChangeBodyColor(cur);
                            bodyColorStorage[i] = 0;
                        }
                        break;
                    case BodyPrimaryColor.Black:
                    case BodyPrimaryColor.White:
                        if (bodyColorStorage[i] >= 50)
                        {
                            ChangeBodyColor(cur);
                            bodyColorStorage[i] = 0;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// The amount one matching dish adds; half of it is the decay that the other colours take.
        /// </summary>
        readonly int bodyColorStoraValue = 10;
        /// <summary>
        /// A rank of 0 or below heals nothing but still counts as a meal, still sets the emotion
        /// and still feeds the colour store.
        /// </summary>
        public void EatFood(int rank, BodyPrimaryColor dishColor,int changeDragonPhase)
        {
            if (rank > 0)
            {
                // Healing goes through DecHealth with a negative value, so it is clamped to
                // healthMax, clears isTired once health is above 0 and is ignored under the debug
                // flag; Max keeps each heal at least 1.
                var eatRecoveryValue = healthRecoveryAmount[rank - 1];
                eatRecoveryValue = Mathf.Max(eatRecoveryValue, 1);
                DecHealth(-eatRecoveryValue);
            }
            eatCount++;
            switch (CheckEatFeedback(rank)){
                case EatFeedback.Anger:
                this.Emotion = DragonStatus.EmotionType.Angry;
                break;
                case EatFeedback.Joy:
                case EatFeedback.Happy:
                this.Emotion = DragonStatus.EmotionType.Joy;
                break;
                case EatFeedback.Discontent:
                this.Emotion = DragonStatus.EmotionType.Sad;
                break;
            }
            totalEatFoodRank += rank;

            // 体色チェンジの保存
            StoreBodyColor(dishColor);
            // A change request is raised only for an uncoloured dish, when quest progress picks no
            // slot, and when the requested index is positive and differs from the current slot; in
            // this class only NewGame clears the flag.
            if(dishColor == BodyPrimaryColor.None && ChoiceDragonForMainProgress() == -1 && changeDragonPhase != SelectDragon && changeDragonPhase > 0)
            {
                RequestDragonChangeIndex = changeDragonPhase;
                IsRequestDragonChange = true;
            }
        }

        public int GetHealth()
        {
            return health;
        }

        public int GetHealthMax()
        {
            return healthMax;
        }

        /// <summary>
        /// Positive values wound and negative values heal; under the debug flag both are ignored.
        /// </summary>
        public void DecHealth(int val)
        {
            if (isDebugNotTired)
            {
                return;
            }
            // After clamping to 0..healthMax, tiredness simply mirrors whether health is 0.
            // Example: health 3 and DecHealth(4) give -1, which clamps to 0, so isTired becomes
            // true.
            this.health -= val;
            health = Mathf.Clamp(health, 0, healthMax);
            if (health <= 0)
            {
                isTired = true;
            }
            else
            {
                isTired = false;
            }
        }

        /// <summary>
        /// Refills health and stamina to their maxima; Update calls this at each daily growth tick.
        /// </summary>
        public void ResetHealth()
        {
            this.health = healthMax;
            this.isTired = false;
            this.stamina = GetStaminaMax();
        }

        public float GetFlyNeedStamina()
        {
            return flyNeedStamina[(int)(currentDragonPhase)];
        }

		public float GetStaminaAutotherapy()
		{
			return staminaAutotherapy[(int)(currentDragonPhase)];
		}
		/// <summary>
		/// A constant returned by GetGroundedStaminaAutotherapyRate; this class does not use it
		/// itself.
		/// </summary>
		private readonly float groundedStaminaAutotherapyRate = 10f;
		public float GetGroundedStaminaAutotherapyRate()
		{
			return groundedStaminaAutotherapyRate;
		}

		public void ResetStamina()
        {
            this.stamina = GetStaminaMax();
        }

        public float GetStamina()
        {
            return this.stamina;
        }

        public float GetStaminaMax()
        {
            return this.staminaMax;
        }

        /// <summary>
        /// Works like DecHealth: a negative value restores, the result stays within 0..staminaMax
        /// and the debug flag makes it a no-op, but stamina sets no tired flag.
        /// </summary>
        public void DecStamina(float val)
        {
            if (isDebugNotTired)
            {
                return;
            }
            this.stamina -= val;
            stamina = Mathf.Clamp(stamina, 0, GetStaminaMax());
        }

        /// <summary>
        /// 羽根の成長度合いを取得(0～最大値）
        /// </summary>
        public int GetWingGrowStage()
        {
            // Splits the phase's stamina range into four equal steps by integer division, then
            // places staminaMax in it. Example for Young: floor 100 and cap 400 give a step of 75.
            // staminaMax 250 gives 150 / 75 = stage 2, and staminaMax 400 gives 4, capped to stage
            // 3.
            var MIN = statusBase[(int)currentDragonPhase];
            var MAX = statusMax[(int)currentDragonPhase];
            var step = (MAX - MIN) / dragonGrowsStageCount;

            // A staminaMax below the phase floor gives a negative stage.
            var result = (GetStaminaMax() - MIN) / step;

            var result2 = (int)Math.Floor(result);

            return Math.Min(result2, dragonGrowsStageCount - 1);
        }

        public enum StatusType
        {
            Body, Wing
        }

        public void ExecuteDragonAction(StatusType type)
        {

            // 運動を行うと体力を消費する
            if (type != StatusType.Wing)
            {
                // Every non-wing action costs 4 health through DecHealth, which can make the
                // dragon tired.
                DecHealth(4);
            }

            var phase = (int)currentDragonPhase;

            // タイミングポイントが-のものは進まないものとする
            if (type == StatusType.Wing)
            {
                // Wing actions cost no health here and only feed the count that DragonGrows
                // consumes.
                if (this.wingActCountMax[phase] != -1)
                {
                    wingActCount += 1;
                }
            }

        }

        /// <summary>
        /// デバッグ 育成度完了させ繁殖させる
        /// </summary>
        public void DebugDragonBred()
        {
            // Fills the current phase's caps and sets health full; stamina itself is not refilled.
            var phase = (int)currentDragonPhase;
            isTired = false;
            healthMax = healthStatusMax[phase];
            health = healthMax;
            physicalAbility = statusMax[phase];
            staminaMax = statusMax[phase];
        }

        /// <summary>
        /// デバッグ 疲れない
        /// </summary>
        public void DebugNotTired()
        {
            // DecHealth and DecStamina become no-ops and IsTired reads false; nothing in this
            // class turns the flag off again, NewGame included.
            isDebugNotTired = true;
        }

        public bool IsCommunicated
        {
            get
            {
                // communicationLevel is 1 after Communication and 0 again after NewGame or the
                // daily growth tick.
                return communicationLevel > 0;
            }
        }

		/// <summary>
		/// 糞の発見が遅れる
		/// ドラゴンのコミュニケーションの状態で条件を達成すると、
		/// 糞の発見が遅れる現象
		/// </summary>
		[SerializeField]
		private float dropItemExtendedDaysRate = 1.0f;
		public int GetDropItemExtendedDays()
		{
			if (IsCommunicated)
			{
				// The scaled day count is truncated to an int; with the default rate of 1.0 it
				// equals FoodstuffProducer.ManureDaysMax.
				return (int)(FoodstuffProducer.ManureDaysMax * dropItemExtendedDaysRate);
			}
			return 0;
		}

        // ドラゴンとのコミュニケーション
        public void Communication()
        {
            // Marks the dragon as communicated until the next daily tick or NewGame;
            // GetDropItemExtendedDays reads this.
            this.communicationLevel = 1;
            // Heals 5 percent of healthMax, truncated but at least 1: healthMax 150 gives 7, and
            // healthMax 10 gives 1.
            var damage = Mathf.Max((int)(healthMax * 0.05f), 1);
            DecHealth(-damage);
            // Only Angry and Sad are calmed; Joy is kept.
            if (this.emotion == EmotionType.Angry || this.emotion == EmotionType.Sad)
            {
                this.Emotion = EmotionType.Normal;
            }
            // 感情・健康度の経過時間を初期化
            previousTime = GameTimer.Instance.GameTime;
            // Together with previousTime just above, these restamps push back the next three-hour
            // drain and the next ten-minute emotion roll.
            emotionPreviousTime = GameTimer.Instance.GameTime;
            emotionPreviousTime2 = GameTimer.Instance.GameTime;
        }

        /// <summary>
        /// Game-clock stamps used by Update: previousTime for the three-hour drain,
        /// ridePreviousTime for the last frame's time while rideTime accumulates, growPreviousTime
        /// for the last daily growth point, emotionPreviousTime for the ten-minute roll and
        /// emotionPreviousTime2 for the one-hour limit on an emotion.
        /// </summary>
        private TimeSpan previousTime;
        private TimeSpan ridePreviousTime;
        private TimeSpan rideTime;
        private TimeSpan growPreviousTime;
        private TimeSpan emotionPreviousTime;
        private TimeSpan emotionPreviousTime2;
        readonly int dragonGrowsStageCount = 4; // 朝昼夜のステータスを使用しない成長ステージ数

        /// <summary>
        /// The hour of the game day at or after which the daily growth tick may fire.
        /// </summary>
        readonly int dragonGrowsHours = 6;		// ドラゴンの成長タイミング

        private void DragonGrows()
        {
            // Runs once per daily tick. A counter resets only when its growth fires, so a
            // shortfall carries over to the next day. Example for Adult: four or more meals add 1
            // to healthMax, capped at 300.
            int phase = (int)currentDragonPhase;
            var statusmax = statusMax[phase];
            // Baby and Boy pass the count test because their max is -1, but their negative growth
            // value still blocks stamina growth.
            if (wingActCount >= wingActCountMax[phase] && staminaGrowValue[phase] > 0)
            {
                staminaMax += staminaGrowValue[phase];
                staminaMax = Mathf.Min(staminaMax, statusmax);
                wingActCount = 0;
            }
            if (this.eatCount >= eatCountMax[phase])
            {
                healthMax += healthGrowValue[phase];
                healthMax = Mathf.Min(healthMax, healthStatusMax[phase]);
                eatCount = 0;
            }
        }

        /// <summary>
        /// メインシナリオの進行度に応じて使うドラゴンを変更
        /// </summary>
        /// <returns>使用するドラゴン</returns>
        private int ChoiceDragonForMainProgress()
        {
            // Returns -1 when no quest repository instance exists or no range matches, and callers
            // then leave the current slot alone.
            var rep = QuestConditionRepository.CheckInstance;
            if (rep == null)
            {
                return -1;
            }
            var mr = rep.QuestMainProgress;
            int result = -1;
            // Scans every entry without breaking, so later matches overwrite earlier ones.
            for(int i = 0; i < daragonPhaseRange.Length; i++)
            {
                ProgressRange range = daragonPhaseRange[i];
                if (range.CheckWithin(mr))
                {
                    // 優先深い：後方優先
                    if (i < dragonSlotNum)
                    {
                        result = i;
                    }
                    else
                    {
                        result = -1;
                    }
                }
            }
            return result;
        }

        private void OnFinishedConversation()
        {
            // Runs after each conversation ends; a -1 result leaves the selected slot as it is.
            var index = ChoiceDragonForMainProgress();
            if (index != -1)
            {
                SelectDragon = index;
            }
        }

        /// <summary>
        /// Resets progress, counters, timers and flags to a fresh state, but leaves the dragons
        /// array, the debug flag and the inspector tables untouched.
        /// </summary>
        public void NewGame()
        {
            emotion = EmotionType.Normal;
            isTired = false;
            // Stats start at 0, below every phase floor; the SelectDragon setter's clamps are what
            // lift them to the floors.
            health = 0;
            stamina = 0;
            healthMax = 0;
            physicalAbility = 0;
            staminaMax = 0;
            communicationLevel = 0;
            wingActCount = 0;
            eatCount = 0;
            selectDragon = 0;
            currentHeadEquipment = -1;
            currentNeckEquipment = -1;
            startBodyColor = 0;
            currentBodyColor = 0;
            nextBodyColor = 0;
            bodyColorStorage = new int[(int)BodyPrimaryColor.Num];
            totalEatFoodRank = 0;
            previousTime = GameTimer.Instance.GameTime;
            ridePreviousTime = GameTimer.Instance.GameTime;
            rideTime = TimeSpan.Zero;
            // Stamping 6:00 of day 0 makes the first daily tick fire at day 1, 6:00, once a full
            // day has passed.
            growPreviousTime = TimeSpan.FromHours(dragonGrowsHours);
            emotionPreviousTime = TimeSpan.Zero;
            emotionPreviousTime2 = TimeSpan.Zero;
            currentDragonPhase = DragonPhase.Baby;
            isRide = false;
            isSleep = false;
            isDive = false;
            isDishGetApproach = false;
            isRequestDragonChange = false;
            requestDragonChangeIndex = 0;
        }

        void Start()
        {
            // NewGame runs before the two handlers are hooked, and OnDestroy removes the same two
            // handlers.
            NewGame();
            ConversationSequencer.OnFinished += OnFinishedConversation;
            SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;
        }

        protected void OnDestroy()
        {
            ConversationSequencer.OnFinished -= OnFinishedConversation;
            SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;
        }

        private void OnSceneUnloaded(Scene scene)
        {
            // Leaving the Field or Cafe01 scene clears the ride, sleep, dive and dish-approach
            // flags, which also stops the riding health cost.
            if (IsFieldOrCafe(scene))
            {
                isRide = false;
                isSleep = false;
                isDive = false;
                isDishGetApproach = false;
            }
        }

        private bool IsFieldOrCafe(Scene scene)
        {
            if (scene.name == "Field" || scene.name == "Cafe01")
            {
                return true;
            }
            return false;
        }

        void Update()
        {
            // The daily tick needs a full day since the last growth point and a current hour of
            // day of 6 or more. Example: last point 30 h (day 1, 6:00) and now 55.5 h (day 2,
            // 7:30) give 25.5 h elapsed and hour 7, so growth fires.
            var elapsed = GameTimer.Instance.GameTime - growPreviousTime;
            if(elapsed.TotalDays >= 1)
            {
                var time = GameTimer.Instance.GameTime;
                var elapsedHour = time.Hours;
                if(elapsedHour >= dragonGrowsHours)
                {
                    DragonGrows();
                    ResetHealth();
                    Emotion = EmotionType.Normal;
					// Re-anchors to 6:00 of the current game day, so growth fires once however
					// many days were skipped; from 55.5 h the new point is 2 * 24 + 6 = 54 h.
					growPreviousTime = TimeSpan.FromHours(((int)GameTimer.Instance.GameTime.TotalDays * 24) + dragonGrowsHours);
                    previousTime = GameTimer.Instance.GameTime;
                    emotionPreviousTime = GameTimer.Instance.GameTime;
                    emotionPreviousTime2 = GameTimer.Instance.GameTime;
                    // The effect of Communication lasts only until this tick.
                    communicationLevel = 0;
                }
            }

            var pelapsed = GameTimer.Instance.GameTime - previousTime;
            // Drains 10 health each time three game hours pass; the stamp is set to now, so a
            // seven-hour jump still drains only 10.
            if (pelapsed.TotalHours >= 3)
            {
                previousTime = GameTimer.Instance.GameTime;
                DecHealth(10);
            }
            var elapsedEmo = GameTimer.Instance.GameTime - emotionPreviousTime;
            switch(emotion){
                case EmotionType.Normal:
                    // Every ten game minutes in Normal, Random.Range(0, 100) picks Joy for 0-1,
                    // Sad for 2-3 and Angry for 4-5, and leaves the emotion unchanged for 6-99 (94
                    // percent); both stamps restart either way.
                    if (elapsedEmo.TotalMinutes >= 10)
                    {
                        var rand = UnityEngine.Random.Range(0, 100);
                        const int rateSingle = 2;
                        if (rand < rateSingle)
                        {
                            Emotion = EmotionType.Joy;
                        }
                        else if (rand < rateSingle * 2)
                        {
                            Emotion = EmotionType.Sad;
                        }
                        else if (rand < rateSingle * 3)
                        {
                            Emotion = EmotionType.Angry;
                        }
                        emotionPreviousTime = GameTimer.Instance.GameTime;
                        emotionPreviousTime2 = GameTimer.Instance.GameTime;
                    }
                    break;
                default:
                    // A non-Normal emotion has a 1 percent chance per ten-minute roll to return to
                    // Normal. A failed roll restarts only emotionPreviousTime, so
                    // emotionPreviousTime2 keeps measuring from when the emotion began.
                    if (elapsedEmo.TotalMinutes >= 10)
                    {
                        int rand = UnityEngine.Random.Range(0, 100);
                        if (rand < 1)
                        {
                            Emotion = EmotionType.Normal;
                            emotionPreviousTime2 = GameTimer.Instance.GameTime;
                        }
                        emotionPreviousTime = GameTimer.Instance.GameTime;
                    }
                    else
                    {
                        // Between rolls, an emotion that began more than one game hour ago is
                        // forced back to Normal.
                        var elapsedEmoTime = GameTimer.Instance.GameTime - emotionPreviousTime2;
                        if (elapsedEmoTime.TotalHours >= 1)
                        {
                            Emotion = EmotionType.Normal;
                            emotionPreviousTime = GameTimer.Instance.GameTime;
                            emotionPreviousTime2 = GameTimer.Instance.GameTime;
                        }
                    }
                    break;
            }
            
            // 騎乗中に体調を崩す処理追加
            if (isRide)
            {
                // Only game time that passes while riding is added, because ridePreviousTime is
                // restamped below on every frame, riding or not. Every ten accumulated minutes
                // cost 1 health, and any excess over ten is dropped.
                var elapesedRideTime = GameTimer.Instance.GameTime - ridePreviousTime;
                rideTime = rideTime + elapesedRideTime;
                if (rideTime.TotalMinutes >= 10)
                {
                    rideTime = TimeSpan.Zero;
                    DecHealth(1);
                }
            }
            ridePreviousTime = GameTimer.Instance.GameTime;
        }

        public Savedata OnSave()
        {
            // Copies every persisted field into a DragonStatusSavedata and stores the TimeSpans as
            // ticks. The dragons array, the ride, sleep, dive and dish flags, the change request
            // and the debug flag are not part of the save.
            var ld = new DragonStatusSavedata();
            ld.emotion = emotion;
            ld.isTired = isTired;
            ld.health = health;
            ld.stamina = stamina;
            ld.healthMax = healthMax;
            ld.physicalAbility = physicalAbility;
            ld.staminaMax = staminaMax;
            ld.communicationLevel = communicationLevel;
            ld.wingActCount = wingActCount;
            ld.eatCount = eatCount;
            ld.selectDragon = selectDragon;
            ld.currentHeadEquipment = currentHeadEquipment;
            ld.currentNeckEquipment = currentNeckEquipment;
            ld.startBodyColor = startBodyColor;
            ld.currentBodyColor = currentBodyColor;
            ld.nextBodyColor = nextBodyColor;
            ld.bodyColorStorage = bodyColorStorage;
            ld.totalEatFoodRank = totalEatFoodRank;
            ld.previousTimeTicks = previousTime.Ticks;
            ld.ridePreviousTimeTicks = ridePreviousTime.Ticks;
            ld.rideTimeTicks = rideTime.Ticks;
            ld.growPreviousTimeTicks = growPreviousTime.Ticks;
            ld.emotionPreviousTimeTicks = emotionPreviousTime.Ticks;
            ld.emotionPreviousTime2Ticks = emotionPreviousTime2.Ticks;
            ld.currentDragonPhase = currentDragonPhase;
            return ld;
        }

        public void OnLoad(Savedata ld)
        {
            // A Savedata that is not a DragonStatusSavedata makes data null, and the first field
            // read throws NullReferenceException.
            var data = ld as DragonStatusSavedata;
            emotion = data.emotion;
            isTired = data.isTired;
            health = data.health;
            stamina = data.stamina;
            healthMax = data.healthMax;
            physicalAbility = data.physicalAbility;
            staminaMax = data.staminaMax;
            communicationLevel = data.communicationLevel;
            wingActCount = data.wingActCount;
            eatCount = data.eatCount;
            // selectDragon and currentDragonPhase are restored as saved, bypassing the
            // SelectDragon setter, so no clamps run and the phase is not reread from the slot's
            // controller.
            selectDragon = data.selectDragon;
            currentHeadEquipment = data.currentHeadEquipment;
            currentNeckEquipment = data.currentNeckEquipment;
            currentBodyColor = data.currentBodyColor;
            startBodyColor = data.startBodyColor;
            nextBodyColor = data.nextBodyColor;
            bodyColorStorage = data.bodyColorStorage;
            totalEatFoodRank = data.totalEatFoodRank;
            previousTime = new TimeSpan(data.previousTimeTicks);
            ridePreviousTime = new TimeSpan(data.ridePreviousTimeTicks);
            rideTime = new TimeSpan(data.rideTimeTicks);
            growPreviousTime = new TimeSpan(data.growPreviousTimeTicks);
            emotionPreviousTime = new TimeSpan(data.emotionPreviousTimeTicks);
            emotionPreviousTime2 = new TimeSpan(data.emotionPreviousTime2Ticks);
            currentDragonPhase = data.currentDragonPhase;
        }

        /// <summary>
        /// Names the concrete type that OnSave returns and OnLoad casts to.
        /// </summary>
        public Type GetSavedataType()
        {
            return typeof(DragonStatusSavedata);
        }
    }
}
