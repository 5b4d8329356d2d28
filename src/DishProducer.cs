/*
 * Builds a finished Dish from a ProduceParam by taking numbers from the DishEvaluator singleton
 * and dishAddedValueList, then handing them all to Dish.OnProduced. The ingredient bonus comes
 * from CalcFoodStuffBonus. The rank comes from the music-action bonus plus the recipe's rank.
 * Taste, mouthfeel and taste combination come from the evaluator, using the ingredients that were
 * used.
 */
using UnityEngine;
using System;

namespace BRIMELIN
{
	public class DishProducer : SingletonMonoBehaviour<DishProducer>
	{
	    //-------------------------------------------------
        // Inner classes.
        //-------------------------------------------------
		/// <summary>
		/// ProduceParams.
		/// </summary>
		[Serializable]
		public class ProduceParam
		{
			// 料理の種類.
			[ImportableObjectReference]
			public Recipe recipe;
            // 行動実行時の成功率.
            public float musicActionSuccessRate;

			// 利用した食材.
			public ProducedFoodstuff[] usedFoodstuffs = new ProducedFoodstuff[4];
			// 利用した隠し味.
			public ProducedFoodstuff usedHiddenFlavor;
		};

	    //-------------------------------------------------
        // Variables.
        //-------------------------------------------------
        [SerializeField]
        DishAddedValueList dishAddedValueList = null;


	    //-------------------------------------------------
        // Methods.
        //-------------------------------------------------
        /// <summary>    
        /// Produce.     
        /// </summary>
        /// <remarks>
		/// 料理を生成する.
        /// </remarks>    
        public Dish Produce(ProduceParam param)
        {
			Dish dish = new Dish();

			int foodstuffBonus = CalcFoodStuffBonus(param.usedFoodstuffs);
			float continuousRewardChanceRate = SingletonMonoBehaviour<DishEvaluator>.Instance.CalculateMusicActionBonus(param.musicActionSuccessRate); 
			// The cast drops the fraction toward zero, so 2.7 becomes 2 and -0.5 becomes 0, which
			// then counts as a failure below.
			int continuousRewardChance = (int)continuousRewardChanceRate;

			DishAddedValue addedValue = dishAddedValueList.Find(continuousRewardChance);
			// Rank uses the recipe as it was before any failure swap and is kept at 1 or more; a
			// bonus of -2 with recipe rank 1 gives -1, which is stored as 1.
			int rank = continuousRewardChance + param.recipe.rank;
			if (rank <= 0) {
				rank = 1;
			}
			if (continuousRewardChance <= 0) {
				// This writes the failed recipe into the caller's ProduceParam, so the taste
				// calculations and OnProduced below all use it.
				param.recipe = SingletonMonoBehaviour<DishEvaluator>.Instance.GetRecipeFailed();
			}

			Taste mainTaste, subTaste;
			SingletonMonoBehaviour<DishEvaluator>.Instance.CalculateDishTaste(out mainTaste, out subTaste, param.recipe, param.usedFoodstuffs);
			Mouthfeel mouthfeel = SingletonMonoBehaviour<DishEvaluator>.Instance.CalculateMothfeel(param.usedFoodstuffs);
			TasteCombination tasteCombination = SingletonMonoBehaviour<DishEvaluator>.Instance.GetTasteCombination(mainTaste, subTaste, param.recipe);

			dish.OnProduced(param, rank, (int)continuousRewardChanceRate, addedValue, mainTaste, subTaste, tasteCombination, mouthfeel, foodstuffBonus);

			return dish;
		}

		/// <summary>    
		/// 食材ボーナスを計算する.    
		/// </summary> 
		public int CalcFoodStuffBonus(ProducedFoodstuff[] foodStuffs)
		{
			// NOTE: 使用した食材のランクの値だけ増加させるというロジック.
			float foodStuffRankSum = 0.0f;
			foreach (var foodStuff in foodStuffs) {
				if (foodStuff == null) {
					continue;
				}
				foodStuffRankSum += foodStuff.Rank;
			}

			// Null slots are skipped, and the result is floor(sum / 52 / 0.2). For example, ranks
			// 5, 5 and 5 give 15 / 52 = 0.29, then 1.44, so the bonus is 1; no ingredients give 0.
			const float max_division = 52.0f;
			float rate = foodStuffRankSum / max_division;
			return Mathf.FloorToInt(rate / 0.2f);
		}
	};
}
