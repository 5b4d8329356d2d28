/*
 * Writes collection counters for foods, recipe pieces and fixed recipes as text.
 * SetDailyCollectionState shows only what was gathered today, including a count per first-level
 * food category. SetCollectionState shows lifetime collected counts next to their totals in "/ n"
 * form. Both methods write into the same collected-count texts, so whichever runs later determines
 * what is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuCollectionStatus : MonoBehaviour
	{
		/// <summary>
		/// Pairs a food category with the text that shows its daily count, and is filled in through
		/// the inspector.
		/// </summary>
		[Serializable]
		public class CategoryCounter
		{
			public FoodstuffCategoryFirst category;
			public Text counter;
		}
		[SerializeField]
		private Text foodCollectedCounter;
		[SerializeField]
		private Text foodTotalCounter;
		[SerializeField]
		private Text pieceCollectedCounter;
		[SerializeField]
		private Text pieceTotalCounter;
		[SerializeField]
		private Text fixedRecipeCounter;
		[SerializeField]
		private Text recipeTotalCounter;

		[SerializeField]
		private CategoryCounter[] categoryCounter;

		private readonly string CurrentCountFormat = "{0}";
		private readonly string TotalCountFormat = "/ {0}";

		public void SetDailyCollectionState()
		{
			int total = 0;
			foreach (var categoryPair in categoryCounter)
			{
				var category = categoryPair.category;
				int count = SingletonMonoBehaviour<DailyCollectionHolder>.Instance.GetCollectedDailyFoodCount(category);
				categoryPair.counter.text = string.Format(CurrentCountFormat, count);
				total += count;
			}
			foodCollectedCounter.text = string.Format(CurrentCountFormat, total);

			int pieceCount = SingletonMonoBehaviour<DailyCollectionHolder>.Instance.CollectedPieceCountDaily;
			pieceCollectedCounter.text = string.Format(CurrentCountFormat, pieceCount);

			int recipeCount = SingletonMonoBehaviour<DailyCollectionHolder>.Instance.FixedRecipeCountDaily;
			fixedRecipeCounter.text = string.Format(CurrentCountFormat, recipeCount);
		}

		public void SetCollectionState()
		{
			int foodTotalCount = SingletonMonoBehaviour<FoodstuffRepository>.Instance.FindAll().Count;
			int foodCollectedCount = SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance.GetPickedUpFoodsCount();
			foodCollectedCounter.text = string.Format(CurrentCountFormat, foodCollectedCount);
			foodTotalCounter.text = string.Format(TotalCountFormat, foodTotalCount);

			int recipeTotalCount = SingletonMonoBehaviour<RecipeRepository>.Instance.GetList().Count;
			// Each recipe contributes RecipeCondition.BitNum pieces; e.g. 20 recipes with a BitNum
			// of 4 make 80.
			int totalRecipePieceCount = recipeTotalCount * RecipeCondition.BitNum;
			int collectedRecipePieceCount = DailyCollectionHolder.GetRecipePieceCount();
			pieceCollectedCounter.text = string.Format(CurrentCountFormat, collectedRecipePieceCount);
			pieceTotalCounter.text = string.Format(TotalCountFormat, totalRecipePieceCount);

			int recipeCollected = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.FindAvailableResipes().Count;
			fixedRecipeCounter.text = string.Format(CurrentCountFormat, recipeCollected);
			recipeTotalCounter.text = string.Format(TotalCountFormat, recipeTotalCount);
		}
	} // class MenuCollectionStatus
} // namespace BRIMELIN
