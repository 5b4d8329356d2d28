/*
 * Lists foodstuff items from one of three inventory sources chosen by ListType, with optional
 * filters by foodstuff and by first and second category. GetItemDataList fetches and sorts the
 * source array once, caches it, and returns a filtered copy on each call. LoadItemInfo, SetInfo,
 * GetSelectedItem and the check mark code all index that filtered result with currentListIndex.
 * Changing the list type or throwing an item away clears the cache, so the next read fetches the
 * inventory again.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuItemFoodList : ItemList<MenuItemInfo>
	{
		public enum ListType
		{
			Player,
			Stock,
			Temporary
		}

		[SerializeField]
		private MenuSortText sortText = default;
		private ListType listType;
		private ItemDataFoodstuff[] itemData;

		/// <summary>
		/// For each filter, null means no restriction; an item is listed only if it matches every
		/// non-null filter.
		/// </summary>
		Foodstuff filterFoodstuff;
		public Foodstuff FilterFoodstuff {
			get { return this.filterFoodstuff; }
			set { this.filterFoodstuff = value; }
		}
		FoodstuffCategoryFirst filterCategoryFirst;

		public FoodstuffCategoryFirst FilterCategoryFirst {
			get { return this.filterCategoryFirst; }
			set { this.filterCategoryFirst = value; }
		}

		FoodstuffCategorySecond filterCategorySecond;

		public FoodstuffCategorySecond FilterCategorySecond {
			get { return this.filterCategorySecond; }
			set { this.filterCategorySecond = value; }
		}




		public void SetListType(ListType listType, bool isReload)
		{
			// Nothing happens when the type is unchanged, so repeated calls with the same type
			// keep the cache.
			if (this.listType != listType)
			{
				if (itemData != null)
				{
					itemData.Initialize();
					itemData = null;
				}

				this.listType = listType;

				// Without isReload, the cache is cleared but the shown list is not rebuilt until
				// Reload is called.
				if (isReload)
				{
					Reload();
					// Debug builds relabel the title so the player and stock lists can be told
					// apart; the Temporary list keeps its label.
					if (Debug.isDebugBuild)
					{
						var item = Utility.FindDeepChild(transform, "Title", false);
						if (item != null)
						{
							if(listType == ListType.Player)
							{
								var ts = item.GetComponent<LocalizedTextSetter>();
								ts.SetTextID("MainMenuFood_Header01");
							}
							else if(listType == ListType.Stock)
							{
								var t = item.GetComponent<Text>();
	                            t.text = "仮食物庫";
							}
						}
					}
				}
			}
		}




		public void ThrowItem()
		{
			// Items on the Temporary list can't be thrown away here; the call returns without any
			// change.
			if (listType != ListType.Player && listType != ListType.Stock) { return; }

			var selectItem = GetSelectedItem();
			bool isPlayerInventory = (listType == ListType.Player);

			SingletonMonoBehaviour<ItemInventory>.Instance.RemoveFoodstuff(selectItem, isPlayerInventory);
			// Clearing the cache makes Reload fetch the inventory as it stands after the removal.
			itemData = null;
			Reload();
		}

		public ItemDataFoodstuff GetSelectedItem()
		{
			var list = GetItemDataList();
			// An index past the filtered list, including an empty list, yields null.
			if (currentListIndex < list.Length)
			{
				return list[currentListIndex];
			}
			return null;
		}




		public void SetCheckMarkToSelected(ProducedFoodstuff foodStuff, bool isApplyInfo = false)
		{
			int index = 0;
			bool flag = false;

			var dataList = GetItemDataList();
			if (foodStuff != null)
			{
				// The loop has no break, so if several entries match, the last one gets the mark;
				// with no match, the mark call uses index 0 with flag false.
				for (int i = 0; i < dataList.Length; i++)
				{
					if (dataList[i].ProducedFoodstuff.Equals(foodStuff))
					{
						index = i;
						flag = true;
					}
				}
			}
			SetCheckMark(index, flag);

			if (isApplyInfo)
			{
				// With isApplyInfo, a null food or an empty list hides the info panel; otherwise
				// the panel shows the matched entry, or entry 0 when nothing matched.
				if (foodStuff == null || dataList.Length <= 0)
				{
					windowSetter.SetContentsEnable(false);
				}
				else
				{
					SetFoodDataInfo(dataList[index]);
				}
			}
		}




		/// <summary>
		/// アイテムをソートする
		/// </summary>
		public void SortItems(int sign, bool isReload = true)
		{
			// Without a sort text component, no sort is done and no reload happens.
			if (sortText == null) { return; }

			// The sign steps the sort type before sorting; GetItemDataList passes 0 and the cached
			// itemData array.
			sortText.SetNext(sign);
			var sort = sortText.CurrentType;
			MenuSortService.ItemDataFoodStuffSort(itemData, sort);
			if (isReload)
			{
				Reload();
			}
		}




		public void SetFoodDataInfo(ItemDataFoodstuff item)
		{
			string tasteName = item.ProducedFoodstuff.Foodstuff.taste.GetLocalizedName();
			// The item count is passed through the SupportTextNum format string.
			windowSetter.SetFoodInfo(item.GetIcon(), item.GetLocalizedName(), string.Format(SupportTextNum, item.Count), item.Rank(), item.AddValueRank(), tasteName);
		}

		public override void SetInfo()
		{
			var array = GetItemDataList();
			// If the cursor is past the filtered list, for example after a filter change or on an
			// empty list, the info panel is hidden.
			bool exists = currentListIndex < array.Length;
			if (!exists)
			{
				windowSetter.SetContentsEnable(false);
				return;
			}

			var itemData = array[currentListIndex];
			SetFoodDataInfo(itemData);
		}




		/// <summary>
		/// 出力アイテム情報作成
		/// </summary>
		protected override void LoadItemInfo()
		{
			itemInfoList.Clear();

			var itemData = GetItemDataList();

			foreach (var item in itemData)
			{
				var info = new MenuItemInfo(item);
				itemInfoList.Add(info);
			}
		}




		/// <summary>
		/// リストアイテムの表示更新
		/// </summary>
		protected override void SetMenuItem()
		{
			// Writes the count and icon of item i into element i, so itemListElement must hold at
			// least itemInfoList.Count elements.
			for (int i = 0; i < itemInfoList.Count; i++)
			{
				var tmpFoodData = itemInfoList[i].FoodData;
				var foodNum = tmpFoodData.Count;
				var icon = tmpFoodData.GetIcon();

				itemListElement[i].NumText.text = foodNum.ToString();
				itemListElement[i].Image.sprite = icon;
			}
		}




		private ItemDataFoodstuff[] GetItemDataList()
		{
			// The inventory is read only when the cache is empty; the Temporary source is turned
			// into an array with ToArray.
			if (this.itemData == null)
			{
				switch (listType)
				{
					case ListType.Player:
						this.itemData = SingletonMonoBehaviour<ItemInventory>.Instance.PlayerFoodstuffList;
						break;

					case ListType.Stock:
						this.itemData = SingletonMonoBehaviour<ItemInventory>.Instance.StockFoodstuffList;
						break;

					case ListType.Temporary:
						this.itemData = SingletonMonoBehaviour<ItemInventory>.Instance.TemporaryFoodstuffList.ToArray();
						break;

					default:
						// An unknown list type returns null and caches nothing.
						return null;
				}

				// 必要とされているソートをする
				SortItems(0, false);
			}

			// Array.FindAll builds a new array on each call, so filter property changes take
			// effect on the next read without clearing the cache.
			var list = Array.FindAll(this.itemData, itemData =>
			{
				var item = itemData.ProducedFoodstuff.Foodstuff;
				if (this.filterFoodstuff != null && item != this.filterFoodstuff)
				{
					return false;
				}
				if (this.filterCategoryFirst != null && item.categoryFirst != filterCategoryFirst)
				{
					return false;
				}
				if (this.filterCategorySecond != null && item.categorySecond != filterCategorySecond)
				{
					return false;
				}
				return true;
			});
			return list;
		}
	}
}
