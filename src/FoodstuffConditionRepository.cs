/*
 * Tracks, for every pairing of a food with an added-value variant, how often it was picked up and
 * whether it was obtained, and answers harvest, collection and completion questions from that
 * state. Awake calls Initialize, and Initialize calls NewGame, which builds one condition per
 * pairing and indexes it three ways: the ordered list, a dictionary keyed by the pairing, and a
 * dictionary of first-variant conditions keyed by the plain food. The Find, count and harvest
 * queries read those tables. OnSave writes the list, and OnLoad applies saved entries onto
 * conditions that NewGame has already built, so loading must follow initialization.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace BRIMELIN {
    /// <summary>
    /// 食材コンディションを保持する
    /// </summary>
    public class FoodstuffConditionRepository : SingletonMonoBehaviour<FoodstuffConditionRepository>
        , ISavedataSerializer {
        /// <summary>
        /// 獲得可能になる収穫回数
        /// </summary>
        [SerializeField]
        private int harvestablePickupCount = 20;

        /// <summary>
        /// 食材のリポジトリ
        /// </summary>
        [SerializeField]
        private FoodstuffRepository foodstuffRepository;

        /// <summary>
        /// 食材コンディションリスト
        /// </summary>
        [SerializeField]
        private List<FoodstuffCondition> foodstuffConditions;

        /// <summary>
        /// 魚類のカテゴリー
        /// </summary>
        [SerializeField]
        private FoodstuffCategoryFirst seafoodCategory;

        /// <summary>
        /// 食材コンディション辞書
        /// </summary>
        private Dictionary<ProducedFoodstuff, FoodstuffCondition> foodstuffConditionDictionary;

        /// <summary>
        /// 入手済み辞書
        /// </summary>
        private Dictionary<Foodstuff, FoodstuffCondition> obtainedDictionary;

        #region Unity Function

        /// <summary>
        /// Initialize runs at wake so the lookup tables exist before other objects call Find, the
        /// queries or OnLoad.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            Initialize();
        }

        #endregion Unity Function

        #region Public Function

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize() {
            // Falls back to the singleton repository when no reference was assigned in the
            // inspector.
            if (foodstuffRepository == null) {
                foodstuffRepository = FoodstuffRepository.Instance;
            }
            // Replaces the serialized list with an empty one, so any conditions set in the
            // inspector are discarded and rebuilt from master data.
            foodstuffConditions = new List<FoodstuffCondition>();
            foodstuffConditionDictionary = new Dictionary<ProducedFoodstuff, FoodstuffCondition>();
            obtainedDictionary = new Dictionary<Foodstuff, FoodstuffCondition>();

            NewGame();
        }

        /// <summary>
        /// ニューゲーム
        /// </summary>
        public void NewGame() {
            // All three tables are cleared together so that the list and both dictionaries always
            // describe the same conditions.
            foodstuffConditions.Clear();
            foodstuffConditionDictionary.Clear();
            obtainedDictionary.Clear();

            var foodstuffAddedValueList = FoodstuffAddedValueRepository.Instance.GetList();
            var foodstuffList = foodstuffRepository.FindAll();
            // Builds the cross product of foods and variants, so three foods and four variants
            // give twelve conditions; if two pairings compare equal as keys, Dictionary.Add throws
            // an ArgumentException.
            for (int j = 0; j < foodstuffList.Count; j++) {
                var foodstuff = foodstuffList[j];
                for (int i = 0; i < foodstuffAddedValueList.Count; i++) {
                    var value = foodstuffAddedValueList[i];
                    var producedFoodstuff = new ProducedFoodstuff(foodstuff, value);
                    var foodstuffCondition = new FoodstuffCondition(producedFoodstuff);
                    foodstuffConditions.Add(foodstuffCondition);
                    foodstuffConditionDictionary.Add(producedFoodstuff, foodstuffCondition);
                    // Only the first variant's condition is indexed by plain food, so obtained
                    // status for the collection is read from that base variant alone.
                    if (i == 0) {
                        obtainedDictionary.Add(foodstuff, foodstuffCondition);
                    }
                }
            }
        }

        /// <summary>
        /// 取得
        /// </summary>
        /// <param name="producedFoodstuff">加工済み食材</param>
        /// <returns></returns>
        public FoodstuffCondition Find(ProducedFoodstuff producedFoodstuff) {
            if (foodstuffConditions == null) {
                return null;
            }
            FoodstuffCondition foodstuffCondtion;
            // TryGetValue leaves the result null for an unknown pairing, so callers get null
            // instead of an exception.
            foodstuffConditionDictionary.TryGetValue(producedFoodstuff, out foodstuffCondtion);
            return foodstuffCondtion;
        }

        /// <summary>
        /// 取得
        /// </summary>
        /// <param name="foodstuff">食材</param>
        /// <returns></returns>
        public FoodstuffCondition Find(Foodstuff foodstuff) {
            // Maps a plain food to its first-variant pairing, the same condition
            // obtainedDictionary holds; an empty variant list makes the index throw.
            var foodstuffAddedValueList = FoodstuffAddedValueRepository.Instance.GetList();
            var foodstuffAddedValue = foodstuffAddedValueList[0];
            var producedFoodstuff = new ProducedFoodstuff(foodstuff, foodstuffAddedValue);
            return Find(producedFoodstuff);
        }

        /// <summary>
        /// 入手済み食材コンテンション取得
        /// </summary>
        /// <param name="foodstuff"></param>
        public FoodstuffCondition FindObtainedFoodstuffCondtion(Foodstuff foodstuff) {
            FoodstuffCondition foodstuffCondition;
            obtainedDictionary.TryGetValue(foodstuff, out foodstuffCondition);
            return foodstuffCondition;
        }

        /// <summary>
        /// 収穫可能な食材リストを取得
        /// </summary>
        /// <param name="plantType">栽培タイプ (フードなら収穫 : フィッシュなら釣り)</param>
        /// <returns></returns>
        public List<ProducedFoodstuff> GetHarvestableFoodstuffs(PlantType plantType) {
            var list = new List<ProducedFoodstuff>();
            // Only variants picked up at least harvestablePickupCount times qualify, which is 20
            // unless changed in the inspector.
            List<ProducedFoodstuff> foodList = GetPickedUpFoods(harvestablePickupCount);
            foreach (var food in foodList) {
                var category = food.Foodstuff.categoryFirst;
                // For Fishes only the seafood category is kept; every other plant type keeps
                // everything except seafood.
                bool condition = plantType == PlantType.Fishes ?
                    (category == seafoodCategory) : 
                    (category != seafoodCategory);
                if (condition) {
                    list.Add(food);
                }
            }
            return list;
        }

        /// <summary>
        /// 収穫カウントしきい値到達したかをチェック
        /// </summary>
        /// <param name="producedFoodstuff">加工済み食材</param>
        public void CheckPickUpCount(ProducedFoodstuff producedFoodstuff) {
            // Returns without doing anything when no spawn-condition repository instance exists.
            if (SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.IsNullInstance) { return; }
            var category = producedFoodstuff.Foodstuff.categoryFirst;
            // The seafood category maps to Fishes and every other category maps to Foods.
            var plantType = CategoryToPlantType(category);
            SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.Instance.CheckHarvestable(plantType);
        }

        /// <summary>
        /// 入手済み食材数を取得
        /// </summary>
        /// <returns></returns>
        public int GetPickedUpFoodsCount() {
            int pickupCount = 0;
            List<Foodstuff> foodstuffList = foodstuffRepository.FindAll();
            // A threshold of 1 selects every variant picked up at least once.
            List<ProducedFoodstuff> ProducedFoodList = GetPickedUpFoods(1);
            foreach (var foodstuff in foodstuffList) {
                // The break counts each food once however many of its variants were picked up; a
                // food picked in two variants adds 1, not 2.
                foreach (var producedFoodstuff in ProducedFoodList) {
                    if (producedFoodstuff.Foodstuff == foodstuff) {
                        pickupCount++;
                        break;
                    }
                }
            }
            return pickupCount;
        }

        /// <summary>
        /// カテゴリで入手済み食材数を取得
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public int GetPickedUpFoodsCount(FoodstuffCategoryFirst category) {
            int pickupCount = 0;
            // Sums raw pickup counts across all variants rather than counting foods; two matching
            // variants picked 3 and 2 times give 5.
            foreach (var condition in foodstuffConditions) {
                if (condition.ProducedFoodstuff.Foodstuff.categoryFirst == category) {
                    pickupCount += condition.PickUpCount;
                }
            }
            return pickupCount;
        }

        /// <summary>
        /// マスターに登録された食材全てが入手済みの状態になったかを評価する
        /// </summary>
        /// <returns></returns>
        public bool EvaluateAllFoodstuffObtained() {
            foreach (var item in obtainedDictionary) {
                // Foods flagged unused are ignored, and an empty dictionary yields true.
                if (item.Value.ProducedFoodstuff.Foodstuff.unused) { continue; }
                if (item.Value.Obtained == false) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 入手済み食材リスト
        /// </summary>
        /// <returns></returns>
        private List<ProducedFoodstuff> GetPickedUpFoods(int pickedUpCount) {
            List<ProducedFoodstuff> producedFoodsList = new List<ProducedFoodstuff>();
            foreach (var condition in foodstuffConditions) {
                // The threshold is inclusive: a count equal to pickedUpCount is kept and only
                // smaller counts are skipped.
                if (condition.PickUpCount < pickedUpCount) { continue; }
                producedFoodsList.Add(condition.ProducedFoodstuff);
            }
            return producedFoodsList;
        }

        /// <summary>
        /// カテゴリから投稿タイプに変換
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private PlantType CategoryToPlantType(FoodstuffCategoryFirst category) {
            return category == seafoodCategory ? PlantType.Fishes : PlantType.Foods;
        }

        #endregion Public Function

        #region ISavedataSerializer

        public Savedata OnSave() {
            FoodstuffConditionRepositorySavedata save = new FoodstuffConditionRepositorySavedata();
            // The whole condition list, covering every variant, goes into the save object.
            Savedata.SaveDataList(out save.foodstuffConditions, foodstuffConditions);
            return save;
        }

        public void OnLoad(Savedata ld) {
            // The as cast yields null rather than throwing when the object is of another save
            // type.
            FoodstuffConditionRepositorySavedata save = ld as FoodstuffConditionRepositorySavedata;

            for (int i = 0; i < save.foodstuffConditions.Count; i++) {
                FoodstuffConditionSavedata conditionSave = save.foodstuffConditions[i];
                ProducedFoodstuff producedFoodstuff = null;
                Savedata.Load(out producedFoodstuff, conditionSave.producedFoodstuff);
                // Saved entries whose pairing cannot be rebuilt are skipped, and the condition
                // keeps its NewGame state.
                if (producedFoodstuff == null) { continue; }

                // Saved state is applied to the condition found in the tables NewGame built, so
                // the tables must reflect the current master data before loading.
                FoodstuffCondition foodstuffCondition = Find(producedFoodstuff);
                Savedata.LoadDirect(foodstuffCondition, conditionSave);
            }
        }

        /// <summary>
        /// Reports the save class so the save system knows which type this serializer reads and
        /// writes.
        /// </summary>
        public Type GetSavedataType() { return typeof(FoodstuffConditionRepositorySavedata); }

        #endregion ISavedataSerializer
    }
}
