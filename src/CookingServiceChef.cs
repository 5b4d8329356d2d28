/*
 * Cooks customer orders on the chef's side: it selects inventory items for an ordered dish,
 * removes them, produces the dish, and builds the chef's menu comments. foodStaffUseMode switches
 * between normal stock use, Infinity and Empty. In Infinity, items are made up with a count of 100
 * and nothing is removed. In Empty, selection fails and counts read as 0. DoCookingOperation wraps
 * DoCooking with order changes and adds one to the cooked recipe's chef count.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class CookingServiceChef : SingletonMonoBehaviour<CookingServiceChef>
	{
		/// <summary>
		/// 料理を注文する際に、料理に必要な調理アイテムの在庫状態
		/// </summary>
		public enum FoodStaffUseMode
		{
			Normal,
			Infinity,
			Empty
		}

		/// <summary>
		/// 料理を注文する際に、インベントリ内の食材をどう扱うか・
		/// </summary>
		[System.NonSerialized]
		public FoodStaffUseMode foodStaffUseMode = FoodStaffUseMode.Normal;

		/// <summary>
		/// 料理長のコメントを変更する際の残りの食材個数のしきい値
		/// </summary>
		public int foodStaffScarceCommentCount = 5;

		public bool DoCooking (Dish orderDish, out Dish producedDish) 
		{
			// Stays null whenever false is returned.
			producedDish = null;

			ItemDataFoodstuff[] items;

			bool isCookingAvailable = SelectInventoryItems (orderDish, out items);
			// Uses the default isPlayer of false, so the level reflects shop stock regardless of
			// foodStaffUseMode.
			var level = CookingService.IsFoodstuffsEnough (orderDish);

			// The shortage notice is raised before the availability check, so it also fires when
			// cooking fails.
			SingletonMonoBehaviour<CafeWorksStatus>.Instance.CreateShortageNotification(level);

			if (!isCookingAvailable) {
				return false;
			}

			// 料理に必要な食材を削除
			UseInventoryItems (items);

			DishProducer.ProduceParam param = new DishProducer.ProduceParam ();

			param.recipe = orderDish.Recipe;

			// 食材をセット
			param.usedFoodstuffs [0] = items [0] == null ? null : items [0].ProducedFoodstuff;
			param.usedFoodstuffs [1] = items [1] == null ? null : items [1].ProducedFoodstuff;
			param.usedFoodstuffs [2] = items [2] == null ? null : items [2].ProducedFoodstuff;
			param.usedFoodstuffs [3] = items [3] == null ? null : items [3].ProducedFoodstuff;
			// Reading indexes 0 to 4 needs at least five entries in items; SelectInventoryItems
			// gives five when UsedFoodstuffs is null and Length + 1 otherwise.
			param.usedHiddenFlavor = items [4] == null ? null : items[4].ProducedFoodstuff;

			// 音ゲーの結果に応じて成功率を決める
			param.musicActionSuccessRate = orderDish.MusicActionSuccessRate;

			// 料理を作る
			producedDish = DishProducer.Instance.Produce (param);

			return true;
		}

		public Dish DoCookingOperation ( StaffOperation.OrderModify orderModify, Dish orderDish) {
			// 提供する料理を変更する
			if (orderModify == StaffOperation.OrderModify.ChangeServeDish) {
				// The swap happens before cooking, so the ingredients used belong to the
				// replacement dish.
				orderDish = CafeMenu.Instance.GetRandom();
			}

			Dish producedDish = null;
			// 実際に料理を作る
			bool ret = CookingServiceChef.Instance.DoCooking (orderDish, out producedDish);
			if (!ret) {
				return null;
			}

			// ミス演出によって提供するものを変更する
			if (orderModify == StaffOperation.OrderModify.ServeFaildDish) {
				// The ingredients have already been used; only the served dish is replaced, and
				// the cooked count then goes to the failed dish's recipe.
				producedDish = (Dish)DishEvaluator.Instance.GetFailedDish().Clone();
			}
			// シェフメニュー用ののカウント
			RecipeCondition recipeCondition = RecipeConditionRepository.Instance.Find( producedDish.Recipe );
			recipeCondition.AddChefCookedCount( 1 );
			return producedDish;
		}

		/// <summary>
		/// 注文に使う食材（インベントリ内）をリストアップ
		/// </summary>
		/// <param name="orderDish"></param>
		/// <param name="items"></param>
		/// <returns></returns>
		private bool SelectInventoryItems (Dish orderDish, out ItemDataFoodstuff[] items)
		{
			if (orderDish == null) {
				Debug.LogError (" SelectInventoryItems orderDish is Null");
				// Five entries keep DoCooking's fixed indexes in range even on failure.
				items = new ItemDataFoodstuff[ 5 ];
				return false;
			}

			// 食材が必要ない Dish だから成功を返す
			if (orderDish.UsedFoodstuffs == null)
			{
				// A dish with no slots succeeds, and DoCooking produces it with every ingredient
				// null.
				items = new ItemDataFoodstuff[5];
				return true;
			}
			
			// フレーバー分の要素をいれる
			items = new ItemDataFoodstuff[orderDish.UsedFoodstuffs.Length+1];

			// 食材不要
			if (foodStaffUseMode == FoodStaffUseMode.Empty)
			{
				// Empty mode fails after items is allocated, so DoCooking still gets an array.
				return false;
			}

			// 食材削除不要（チーターモード）
			if (foodStaffUseMode == FoodStaffUseMode.Infinity)
			{
				for (int i = 0; i < orderDish.UsedFoodstuffs.Length; i++) {
					var foodstuff = orderDish.UsedFoodstuffs [i];
					if (foodstuff != null && foodstuff.Foodstuff != null) {
						// The layout matches normal mode, with slots at their indexes and the
						// hidden flavor last; the count of 100 is never removed because
						// UseInventoryItems returns early.
						items [i] = new ItemDataFoodstuff(foodstuff, 100);
					}
				}
				if (orderDish.UsedHiddenFlavor != null && orderDish.UsedHiddenFlavor.Foodstuff != null) {
					items [orderDish.UsedFoodstuffs.Length] = new ItemDataFoodstuff (orderDish.UsedHiddenFlavor, 100);
				}
	
				return true;
			}

			// 通常モード（ユーザーのインベントリから食材を調達する）
			return CookingService.CheckIsCookFoodEnough(orderDish, false, ref items);
		}

		/// <summary>
		/// 選択された食材を使う（原則インベントリ内）比較用
		/// </summary>
		/// <param name="items"></param>
		private void UseInventoryItems (ItemDataFoodstuff[] items)
		{
			// チーターモードは食材を使わない
			if (foodStaffUseMode == FoodStaffUseMode.Infinity)
			{
				return;
			}

			foreach (ItemDataFoodstuff item in items) {
				if (item != null) {
					// Removes from shop stock, where normal selection searched, using the count
					// set during selection, which is 1 in normal mode.
					ItemInventory.Instance.RemoveFoodstuff (item, false);
				}
			}
		}

		/// <summary>
		/// お客様へメニューを推す事ができる特殊イベント。その際に使う料理長の決められたコメントを返す
		/// </summary>
		/// <param name="dish"></param>
		/// <returns></returns>
        public string GetMenuComment (Dish dish) {
            var cheif = CharacterRollDefiner.Instance.chefCharacter;

			// 未開発
			if (dish == null) {
                // A null dish gets the new-menu line.
                return LocalizedTextRepository.Find(cheif.GetDailyConversationText("MenuEvaluationNewMenu"));
			}

			// 作れるかどうか
			if (dish.Rank > StaffConditionRepository.Instance.GetChefCondition().GetStatus().level) {
                // A dish ranked above the chef's current level gets the need-higher-level line.
                return LocalizedTextRepository.Find(cheif.GetDailyConversationText("MenuEvaluationNeedHighLevel"));
			}

			string taste = LocalizedTextRepository.Find(OrderHistory.Instance.GetChefEvaluationComment(dish));

			string foodstuff = LocalizedTextRepository.Find(GetFoodstuffComment(dish));

			// The taste comment and the foodstuff comment are joined on two lines.
			return string.Format ("{0}\n{1}", taste, foodstuff);
		}

		/// <summary>
		/// 店の在庫にある foodstuff の個数を返す
		/// </summary>
		private int GetItemDataCount (ProducedFoodstuff foodstuff)
		{
			if (foodStaffUseMode == FoodStaffUseMode.Empty) 
			{
				return 0;
			}
			if (foodStaffUseMode == FoodStaffUseMode.Infinity)
			{
				return 100;
			}

			// A foodstuff with any part missing reads as 0 stock.
			if (foodstuff == null || foodstuff.Foodstuff == null || foodstuff.AddedValue == null) 
			{
				return 0;
			}

			// Searches shop stock for the exact added value only, unlike
			// GetLevelOfFoodStuffEnough, which sums every level.
			var data = ItemInventory.Instance.FindFoodstuff (new ItemDataFoodstuff (foodstuff, 1), false);

			if (data == null) 
			{
				return 0;
			}

			return data.Count;
		}
		
		public LocalizedTextReference GetFoodstuffComment (Dish dish)
		{
			// One extra element holds the hidden flavor, which may be null and is then skipped.
			ProducedFoodstuff[] foodstuff = new ProducedFoodstuff[(dish.UsedFoodstuffs == null ? 0 : dish.UsedFoodstuffs.Length) + 1];
			for (int i = 0; dish.UsedFoodstuffs != null && i < dish.UsedFoodstuffs.Length; i++)
			{
				foodstuff[i] = dish.UsedFoodstuffs[i];
			}
			foodstuff[foodstuff.Length - 1] = dish.UsedHiddenFlavor;
			
			// Kept only if every filled slot has at least foodStaffScarceCommentCount items.
			string dialogId = "MenuEvaluationFoodstuffEnough";

			for (int i = 0; i < foodstuff.Length; i++)
			{
				var current = foodstuff[i];
                
				if (current == null || current.Foodstuff == null || current.AddedValue == null) 
				{
					continue;
				}
				
				var count = GetItemDataCount(current);
				
				// The first slot with a problem decides the line. With a threshold of 5, a count
				// of 3 in slot 0 gives Scarce even if a later slot has none at all.
				if (count <= 0) 
				{
					dialogId = "MenuEvaluationFoodstuffLack";
					break;
				}
                
				if (count < foodStaffScarceCommentCount) 
				{
					dialogId = "MenuEvaluationFoodstuffScarce";
					break;
				}
			}

            var cheif = CharacterRollDefiner.Instance.chefCharacter;
			return cheif.GetDailyConversationText(dialogId);
		}
	}
}
