/*
 * Keeps two snapshots of collection totals, the latest and the one before it. These cover unlocked
 * recipe fragments, available recipes and per-first-category pickup counts. Each UpdateCollection
 * call shifts latest into previous and re-reads the repositories, so the Daily values are the
 * change between the last two calls. Awake builds the category counters and subscribes
 * UpdateCollection to SceneSequencer.OnLoadSavedGame; OnDestroy removes that subscription.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN {
	/// <summary>
	/// 日次集計オブジェクトを保持するクラス
	/// </summary>
	public class DailyCollectionHolder : SingletonMonoBehaviour<DailyCollectionHolder> {
		[SerializeField]
		private FoodstuffCategoryFirstList categoryList;

		private int recipePieceCount;
		private int recipePieceCountOld;
		private int fixedRecipeCount;
		private int fixedRecipeCountOld;

		private CategoryCounterDaily[] categoryCounter;
		private CategoryCounterDaily[] categoryCounterOld;

		[System.Serializable]
		public class CategoryCounterDaily{
			/// <summary>
			/// Pairs one first-level food category with the pickup total read for it at the last
			/// update.
			/// </summary>
			public FoodstuffCategoryFirst category;
			public int pickupCount;
		}

		/// <summary>
		/// 前回分から手に入れたレシピの断片基数
		/// </summary>
		public int CollectedPieceCountDaily{
			// Before any update, both snapshots are 0. After the first update, this returns the
			// full current count.
			get { return recipePieceCount - recipePieceCountOld; }
		}

		/// <summary>
		/// 前回分から解放するレシピ数
		/// </summary>
		public int FixedRecipeCountDaily{
			get{ return fixedRecipeCount - fixedRecipeCountOld; }
		}

		/// <summary>
		/// 初期化処理。
		/// </summary>
		protected override void Awake() {
			base.Awake();

			// Both arrays are built in categoryList order, so index i refers to the same category
			// in each.
			categoryCounter = new CategoryCounterDaily[categoryList.list.Count];
			categoryCounterOld = new CategoryCounterDaily[categoryList.list.Count];
			for (int i = 0; i < categoryList.list.Count; i++) {
				categoryCounter[i] = new CategoryCounterDaily();
				categoryCounter[i].category = categoryList.list[i];
				categoryCounterOld[i] = new CategoryCounterDaily();
				categoryCounterOld[i].category = categoryList.list[i];
			}

			SceneSequencer.OnLoadSavedGame += UpdateCollection;
		}

		void OnDestroy() {
			SceneSequencer.OnLoadSavedGame -= UpdateCollection;
		}

		/// <summary>
		/// どの料理から集めた断片を集計する数を確認して更新
		/// </summary>
		public void UpdateCollection() {
			// The previous values must be copied before refreshing; reversing the order would make
			// every daily difference 0.
			recipePieceCountOld = recipePieceCount;
			fixedRecipeCountOld = fixedRecipeCount;
			recipePieceCount = DailyCollectionHolder.GetRecipePieceCount();
			fixedRecipeCount = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.FindAvailableResipes().Count;

			for (int i = 0; i < categoryCounterOld.Length; i++) {
				categoryCounterOld[i].pickupCount = categoryCounter[i].pickupCount;
				FoodstuffCategoryFirst category = categoryCounter[i].category;
				int count = SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance.GetPickedUpFoodsCount(category);
				categoryCounter[i].pickupCount = count;
			}
		}

		/// <summary>
		/// 前回分から食材を行いた個数を計算
		/// </summary>
		public int GetCollectedDailyFoodCount(FoodstuffCategoryFirst category) {
			// Both lookups match by category reference. The category must be one listed in
			// categoryList, since an unknown one yields null counters.
			CategoryCounterDaily counter = GetCategoryCounter(categoryCounter, category);
			CategoryCounterDaily counterOld = GetCategoryCounter(categoryCounterOld, category);
			return counter.pickupCount - counterOld.pickupCount;
		}
		/// <summary>
		/// 現在集めている断片の数を取得
		/// </summary>
		public static int GetRecipePieceCount() {
			int piece = 0;
			int bit = RecipeCondition.BitNum;
			List<Recipe> recipeList = SingletonMonoBehaviour<RecipeRepository>.Instance.GetList();
			foreach (Recipe recipe in recipeList) {
				RecipeCondition recipeCondition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);
				for (int j = 0; j < bit; j++) {
					if (recipeCondition.FragmentUnlocked(j)) {
						piece++;
					}
				}
			}
			return piece;
		}

		/// <summary>
		/// Linear search comparing category references; returns null when nothing matches.
		/// </summary>
		private CategoryCounterDaily GetCategoryCounter(CategoryCounterDaily[] array, FoodstuffCategoryFirst category) {
			foreach (CategoryCounterDaily counter in array) {
				if (counter.category == category) {
					return counter;
				}
			}
			return null;
		}
	}
}
