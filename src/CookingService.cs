/*
 * Static helpers that check a dish's or recipe's foodstuff stock in ItemInventory, choose matching
 * stock items, and use them up when cooking. FindFoodstuff and UseFoodstuff look in the shop stock
 * first and fall back to the player's inventory. DoCooking takes one of each unlocked slot's
 * foodstuff and the hidden flavor, builds a Dish through DishProducer, adds it to the inventory
 * and stores it as the recipe's last made dish. The checks add up items already chosen for earlier
 * slots, so a foodstuff used twice needs stock for both uses.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
	public class CookingService
	{
		/// <summary>
		/// Ordered from worst to best; IsFoodstuffsEnough reports the worst level found over all
		/// slots.
		/// </summary>
		public enum StockLevel
		{
			Shortage,
			Slightly,
			Enough,
		}

		// 不足数がこの数以下は Slightly 不足
		static readonly int SlightlyBorder = 5;

		/// <summary>
		/// 調理が可能かどうかをチェック
		/// </summary>
		/// <param name="dish"></param>
		/// <param name="isPlayer"></param>
		/// <param name="items"></param>
		/// <returns></returns>
		public static bool CheckIsCookFoodEnough (Dish dish, bool isPlayer, ref ItemDataFoodstuff[] items)
		{
			// Each slot needs one item; this is the quantity passed to GetCompatibleFoodItem.
			int count = 1;
			ItemDataFoodstuff[] lists = isPlayer ? ItemInventory.Instance.PlayerFoodstuffList : ItemInventory.Instance.StockFoodstuffList;
			for (int i = 0; i < dish.UsedFoodstuffs.Length; i++) 
			{
				ProducedFoodstuff foodstuff = dish.UsedFoodstuffs [i];

				if (foodstuff == null || foodstuff.Foodstuff == null) 
				{
					continue;	
				}

				// items is filled in place and passed back in as registeredFoods, so later slots
				// add earlier picks of the same foodstuff to their need. The array needs
				// UsedFoodstuffs.Length + 1 entries for the hidden flavor.
				items [i] = GetCompatibleFoodItem(dish.UsedFoodstuffs[i], isPlayer, count, items);

				// どれか 1 つのフードスタッフでも無かったら false
				if (items [i] == null) 
				{
					// An early false leaves the slots already chosen in items.
					return false;
				}
			}

			if (dish.UsedHiddenFlavor != null && dish.UsedHiddenFlavor.Foodstuff != null) 
			{
				// The hidden flavor takes the index right after the slots, for example index 4
				// when there are 4 slots.
				int flavoridx = dish.UsedFoodstuffs.Length;
				items [flavoridx] = GetCompatibleFoodItem(dish.UsedHiddenFlavor, isPlayer, count, items);

				if (items [flavoridx] == null) 
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// プレイヤーが使っていない調理器具でその Recipe が調理可能かを返す
		/// </summary>
		/// <param name="recipe"></param>
		/// <returns></returns>
		public static bool IsCookingForPlayer(Recipe recipe)
		{
			RecipeCondition condition = RecipeConditionRepository.Instance.Find(recipe);

			// A recipe that is not available, or that has no room for a new dish in the inventory,
			// is rejected before any stock is looked at.
			if (!condition.Available)
			{
				return false;
			}

			if (!ItemInventory.Instance.IsAddDishEnable())
			{
				return false;
			}

			// Slots with an index below count are required and must be filled; a later slot is
			// checked only if it holds a foodstuff.
			int count = condition.NeedFoodstuffNum();
			var foodstuffs = condition.UsedFoodstuffs;
			var hiddenFlavor = condition.UsedHiddenFlavor;

			for (int i = 0; i < condition.UsedFoodstuffs.Length; i++) 
			{
				// Locked slots are skipped even when they hold a foodstuff.
				if( !condition.SlotUnlocked(i)){continue;}
				
				var foodstuff = foodstuffs[i];

				if (i < count || (foodstuff != null && foodstuff.Foodstuff != null))
				{
					if (foodstuff == null)
					{
						return false;
					}

					ItemDataFoodstuff data = new ItemDataFoodstuff(foodstuff, 1);
					// sameFoodKind counts the slots and the hidden flavor that use this exact
					// foodstuff. With the same item in two slots, stock must be at least 2,
					// because CountFoodstuffEnough returns stock minus need, or -1 when the item
					// is missing, and only shop stock is searched.
					int sameFoodKind = CheckDuplicateFoods(foodstuffs, hiddenFlavor, foodstuff);

					// 在庫数 > 使用数 必須とする
					if (CountFoodstuffEnough(data, false, sameFoodKind) < 0) 
					{
						return false;
					}
				}
			}

			if (condition.AvailableHiddenFlavor && condition.UsedHiddenFlavor != null)
			{
				ItemDataFoodstuff data = new ItemDataFoodstuff(hiddenFlavor, 1);
				// The hidden flavor is counted together with any slots that use the same item.
				int sameFoodKind = CheckDuplicateFoods(foodstuffs, hiddenFlavor, hiddenFlavor);

				if (CountFoodstuffEnough(data, false, sameFoodKind) < 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 料理を作ります cooking => (おかずを作る)
		/// </summary>
		/// <param name="recipe"></param>
		/// <param name="musicActionEvaluation">音ゲー評価</param>
		/// <returns>Dish</returns>
		public static Dish DoCooking (Recipe recipe, float musicActionEvaluation)
		{
			RecipeCondition condition = RecipeConditionRepository.Instance.Find(recipe);

			// public 食材スロットの作成
			ProducedFoodstuff[] usedFoods = new ProducedFoodstuff[4];

			// 食材を使う
			for (int i = 0; i < condition.UsedFoodstuffs.Length; i++) 
			{
				// Locked or empty slots stay null in usedFoods, and each used foodstuff keeps its
				// slot index.
				if (!condition.SlotUnlocked(i))
				{
					continue;
				}

				ProducedFoodstuff foodstuff = condition.UsedFoodstuffs[i];

				if (foodstuff == null) 
				{
					continue;
				}

				usedFoods[i] = foodstuff;

				// 一つ食材を使う
				var itemData = new ItemDataFoodstuff(foodstuff, 1);
				// No stock check happens here; UseFoodstuff removes nothing when neither list has
				// the item, so stock is checked before this is called.
				UseFoodstuff(itemData);
			}

			// 食材を使う
			// hidden flavor の作成
			ProducedFoodstuff hiddenFlavor = null;

			// The hidden flavor is used only when the condition allows it and one is set.
			if (condition.AvailableHiddenFlavor && condition.UsedHiddenFlavor != null)
			{
				// 食材を使う
				hiddenFlavor = condition.UsedHiddenFlavor;

				// 一つ食材を使う
				var itemData = new ItemDataFoodstuff(hiddenFlavor, 1);
				UseFoodstuff(itemData);
			}

			// Dish の生成
			DishProducer.ProduceParam param = new DishProducer.ProduceParam();
			param.recipe = recipe;
			param.musicActionSuccessRate = musicActionEvaluation;
			param.usedFoodstuffs = usedFoods;
			param.usedHiddenFlavor = hiddenFlavor;
			Dish dish = DishProducer.Instance.Produce(param);

			// Dish をプレイヤーの所持アイテムに追加
			ItemDataDish itemData_ = new ItemDataDish(dish, 1);
			ItemInventory.Instance.AddDish(itemData_);

			// 作った飯を保存する
			condition.LastMadeDish = dish;

			return dish;
		}

		/// <summary>
		/// この食材が無いとき不足しているかどうかの度合いを返す
		/// </summary>
		/// <param name="dish"></param>
		/// <param name="isPlayer"></param>
		/// <returns></returns>
		public static StockLevel IsFoodstuffsEnough(Dish dish, bool isPlayer = false)
		{
			// A dish without a UsedFoodstuffs array is treated as having no slots.
			var foodstuffs = dish.UsedFoodstuffs ?? new ProducedFoodstuff[0];
			var hiddenFlavor = dish.UsedHiddenFlavor;

			StockLevel ret = StockLevel.Enough;
			// Collects the slots already examined so that GetLevelOfFoodStuffEnough adds them to
			// the need. Example with the same foodstuff in slots 0 and 1 and a stock of 3: slot 0
			// needs 1, giving a difference of 2 and Slightly; slot 1 needs 2, giving a difference
			// of 1 and Slightly.
			ItemDataFoodstuff[] checkedItems = new ItemDataFoodstuff[foodstuffs.Length + 1];

			for (int i = 0; i < foodstuffs.Length; i++) 
			{
				var foodstuff = foodstuffs[i];

				if (foodstuff == null || foodstuff.Foodstuff == null) { continue; }
				
				// The check runs before the current slot is recorded, so the slot is not counted
				// against itself.
				StockLevel result = GetLevelOfFoodStuffEnough(foodstuff, isPlayer, checkedItems);
				// 類似の食品を検査対象に含める
				checkedItems[i] = new ItemDataFoodstuff(foodstuff, 1);

				if (result == StockLevel.Enough)
				{
					continue;	
				}

				// 一つでも不足している食品があったら Shortage を返す
				if (result == StockLevel.Shortage)
				{
					return result;
				}

				// Only Slightly reaches this point, and once set it stays, since later Enough
				// results continue past it.
				ret = result;
			}

			bool hasHiddenFlavor = dish.UsedHiddenFlavor != null && dish.UsedHiddenFlavor.Foodstuff != null;

			if (hasHiddenFlavor)
			{
				// The hidden flavor is checked against all recorded slots, but it is not recorded
				// itself.
				StockLevel result = GetLevelOfFoodStuffEnough(dish.UsedHiddenFlavor, isPlayer, checkedItems);

				if (result == StockLevel.Shortage)
				{
					return result;
				}

				if (result == StockLevel.Slightly)
				{
					ret = result;
				}
			}

			return ret;
		}

		/// <summary>
		/// 食材が必要数足りているかを返す
		/// </summary>
		/// <param name="checkFood"></param>
		/// <param name="isPlayer"></param>
		/// <param name="registeredFoods">使用を既に決めている食材。重複したチェックを避けるため</param>
		/// <returns></returns>
		public static StockLevel GetLevelOfFoodStuffEnough(ProducedFoodstuff checkFood, bool isPlayer, ItemDataFoodstuff[] registeredFoods = null)
		{
			// isPlayer chooses the player's list instead of the shop stock list.
			ItemDataFoodstuff[] lists = isPlayer ? ItemInventory.Instance.PlayerFoodstuffList : ItemInventory.Instance.StockFoodstuffList;

			// checkFood と類似のリストをフィルタリング
			ItemDataFoodstuff[] ItemDatas = System.Array.FindAll<ItemDataFoodstuff>(lists, item => { return item.ProducedFoodstuff.Foodstuff.Equals (checkFood.Foodstuff); });

			// Base need for this one use; matches of the same base foodstuff in registeredFoods
			// are added to it, whatever their added value.
			int needCount = 1;

			// すでに選択した調理材料の類似食材の必要量に加算
			needCount += GetEqualItemDataFoodStuffCount(registeredFoods, checkFood, true);

			// 在庫量を計算
			int sumCount = 0;

			foreach (ItemDataFoodstuff item in ItemDatas)
			{
				// Stock is summed over every entry with the same base Foodstuff, so all
				// added-value levels count.
				sumCount += item.Count;
			}

			// もともとは 在庫 <= 必要量ならアウトだったが、在庫 < 必要量にする要望がチラホラ上がってきたので条件を変更
			int diff = sumCount - needCount;

			// diff is stock minus need. With SlightlyBorder at 5, a stock of 6 against a need of 1
			// gives 5 and Enough; a stock of 5 gives 4 and Slightly; a stock of 0 gives -1 and
			// Shortage.
			if (diff < 0)
			{
				return StockLevel.Shortage;
			}

			if (diff < SlightlyBorder)
			{
				// あと数個で足りなくなってしまう場合 Slightly を返す
				return StockLevel.Slightly;
			};

			return StockLevel.Enough;
		}

		/// <summary>
		/// 在庫を探索し互換性の ItemData が欲しい量を返す <br />
		/// <param name="foodstuff"></param>
		/// <returns>食品追加値がコンパチで欲しい食材数が存在しなかったらnullを返す</returns>
		/// </summary>
		public static ItemDataFoodstuff GetCompatibleFoodItem(ProducedFoodstuff foodstuff, bool isPlayer, int count, ItemDataFoodstuff[] registeredFoods = null)
		{
			// A null foodstuff or a foodstuff without a base Foodstuff cannot be matched.
			if (foodstuff == null || foodstuff.Foodstuff == null) { return null; }

			FoodstuffAddedValueRepository instance = FoodstuffAddedValueRepository.Instance;

			//　食品追加値が原材料よりも劣る食材から試行
			for (int i = foodstuff.AddedValue.addedValue; i >= instance.AddedValueMin; i--) 
			{
				// Tries the foodstuff's own added value first, then lower values down to
				// AddedValueMin.
				var lvAddedVal = instance.Find (i);
				var producedFoodStuff = new ProducedFoodstuff (foodstuff.Foodstuff, lvAddedVal);
				var result = new ItemDataFoodstuff(producedFoodStuff, count);

				// Only registered items with the exact same added value add to the need here,
				// unlike in GetLevelOfFoodStuffEnough.
				int needCount = count + GetEqualItemDataFoodStuffCount(registeredFoods, producedFoodStuff, false);

				// 食品追加値が同じ在庫を探索する。
				if (CountFoodstuffEnough(result, isPlayer, needCount) >= 0) {
					return result;
				}
			}

			//　食品追加値が原材料を超える食材から順に試行し nullを返す
			for (int i = foodstuff.AddedValue.addedValue + 1; i <= instance.AddedValueMax; i++) 
			{
				// Higher values are tried in rising order only after every lower one fails. For an
				// added value of 2, a min of 0 and a max of 4, the order is 2, 1, 0, 3, 4.
				var lvAddedVal = instance.Find(i);
				var producedFoodStuff = new ProducedFoodstuff (foodstuff.Foodstuff, lvAddedVal);
				var result = new ItemDataFoodstuff(producedFoodStuff, count);

				int needCount = count + GetEqualItemDataFoodStuffCount(registeredFoods, producedFoodStuff, false);

				if (CountFoodstuffEnough(result, isPlayer, needCount) >= 0) {
					return result;
				}
			}

			// Returned when no added-value level has enough stock.
			return null;
		}

		/// <summary>
		/// ItemDataFoodstuff の配列のから ProducedFoodstuff と等しいアイテムの個数の合計を返す
		/// </summary>
		/// <returns></returns>
		private static int GetEqualItemDataFoodStuffCount (ItemDataFoodstuff[] items, ProducedFoodstuff checkFood, bool isCheckCompatible)
		{
			// A null array adds nothing to the need.
			if (items == null) 
			{
				return 0;
			}

			int sum = 0;

			foreach (ItemDataFoodstuff item in items)
			{
				// Null entries are slots not yet filled.
				if( item == null){continue;}
                // false compares the whole ProducedFoodstuff, added value included; true compares
                // only the base Foodstuff.
                if ( !isCheckCompatible)
                {
                    if (item.ProducedFoodstuff.Equals(checkFood))
                    {
                        sum += item.Count;
                    }
                }
				else if(item.ProducedFoodstuff.Foodstuff.Equals(checkFood.Foodstuff))
				{
					sum += item.Count;
				}
			}

			return sum;
		}

		/// <summary>
		/// 在庫が必要数（デフォルトは 1）あるかを確認する
		/// </summary>
		/// <param name="itemData"></param>
		/// <param name="source"></param>
		/// <returns></returns>
		private static int CountFoodstuffEnough (ItemDataFoodstuff itemData, bool isCheckPlayer = false, int count = 1)
		{
			ItemDataFoodstuff ret = FindFoodstuff (itemData, isCheckPlayer);

			if (ret == null) 
			{
				// A missing item gives -1, which callers treat like any other negative difference.
				return -1;
			}

			// With 3 in stock, a need of 2 gives 1 and a need of 3 gives 0; callers count 0 as
			// enough.
			int countDiff = ret.Count - count;

			return countDiff;
		}

		/// <summary>
		/// 重複したフードスタッフを探索し、使用個数を返す
		/// </summary>
		/// <param name="usedFoods"></param>
		/// <param name="hiddenFlavor"></param>
		/// <param name="checkFood"></param>
		/// <returns></returns>
		private static int  CheckDuplicateFoods (ProducedFoodstuff[] usedFoods, ProducedFoodstuff hiddenFlavor, ProducedFoodstuff checkFood)
		{
			int sameFood = 0;

			// If checkFood comes from usedFoods, it counts itself, so a slot's own item gives at
			// least 1.
			foreach (var foodstuff in usedFoods) 
			{
				if (checkFood.Equals (foodstuff)) 
				{
					sameFood++;
				}
			}
			if (hiddenFlavor != null) 
			{
				if (hiddenFlavor.Equals (checkFood)) 
				{
					sameFood++;
				}
			}

			return sameFood;
		}
		
		/// <summary>
		/// 食材を探す player => stock => null
		/// </summary>
		/// <param name="itemData"></param>
		/// <returns></returns>
		private static ItemDataFoodstuff FindFoodstuff (ItemDataFoodstuff itemData, bool isCheckPlayer = false)
		{
			// Shop stock is searched first; the player's inventory is searched only when
			// isCheckPlayer is set.
			var data = ItemInventory.Instance.FindFoodstuff (itemData, false);
			if (data == null) 
			{
				if (isCheckPlayer) {
					data = ItemInventory.Instance.FindFoodstuff (itemData, true);
				}
			}

			return data;
		}

		/// <summary>
		/// 食材を使う
		/// </summary>
		/// <param name="itemData"></param>
		private static void UseFoodstuff(ItemDataFoodstuff itemData)
		{
			bool exist = false;

			// 店の在庫を探す
			exist = ItemInventory.Instance.FindFoodstuff(itemData, false) != null;
			// The item is removed from the first list that has it, never from both.
			if (exist) 
			{
				ItemInventory.Instance.RemoveFoodstuff(itemData, false);
				return;
			}

			// 店になくてもプレイヤーが持っていたら
			exist = ItemInventory.Instance.FindFoodstuff(itemData, true) != null;
			if (exist) 
			{
				ItemInventory.Instance.RemoveFoodstuff(itemData, true);
				return;
			}
		}
	}
}
