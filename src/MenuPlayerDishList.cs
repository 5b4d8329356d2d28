/*
 * Dish inventory list. It loads the player's dishes filtered by the type set through
 * FilterDishType, sorts them by the sort text's current order, shows each dish's icon and count,
 * and can discard the selected dish. itemData and itemInfoList are both indexed by
 * currentListIndex, so they must stay in the same order. Discarding removes the dish from the
 * inventory and then reloads the list.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class MenuPlayerDishList : ItemList<MenuItemInfo>
	{
		[SerializeField]
		private MenuSortText sortText;

		private ItemDataDish[] itemData;

		private DishType filterDishType;

		/// <summary>
		/// Indexes itemData directly, so the list must hold at least currentListIndex + 1 dishes.
		/// </summary>
		public Dish GetSelectDish() { return itemData[currentListIndex].Dish; }

		public DishType FilterDishType { set { filterDishType = value; } }

		public void ThrowItem()
		{
			var name = itemInfoList[currentListIndex].DishData.GetLocalizedName();
			Debug.Log(name + "を捨てました");

			SingletonMonoBehaviour<ItemInventory>.Instance.RemoveDish(itemData[currentListIndex]);
			itemData = null;

			Reload();
		}

		/// <summary>
		/// Moves the sort text by sign, sorts itemData by the resulting type, and rebuilds the list
		/// unless isReload is false.
		/// </summary>
		public void SortItems(int sign, bool isReload = true)
		{
			sortText.SetNext(sign);
			var type = sortText.CurrentType;

			MenuSortService.ItemDataDishSort(itemData, type);
			if (isReload) Reload();
		}

		public override void SetInfo()
		{
			// When the index is past the end, as in an empty list, the detail area is disabled and
			// nothing else is set.
			var visibleContentInfo = currentListIndex < itemInfoList.Count;
			windowSetter.SetContentsEnable(visibleContentInfo);
			if (!visibleContentInfo) return;

			var dishData = itemInfoList[currentListIndex].DishData;
			windowSetter.SetRecipeInfo(dishData.GetIcon(), dishData.GetLocalizedName(),
				string.Format(SupportTextNum, dishData.Count), dishData.Dish.Recipe.rank,
				dishData.Dish.AddedValue.addedValue, dishData.Dish.FoodStuffBonus,
				dishData.Dish.Recipe.dishColor);
		}

		protected override void LoadItemInfo()
		{
			itemInfoList.Clear();
			itemData = null;

			var inventory = SingletonMonoBehaviour<ItemInventory>.Instance.DishList;
			var dataList = MenuFilterService.CategoryRecipeFilter(inventory, this.filterDishType);
			itemData = dataList;

			// itemData and dataList are the same array, so the info list below is built in the
			// order the sort leaves it. isReload is false here to avoid reloading from inside a
			// load.
			SortItems(0, false);

			foreach (var dish in dataList)
			{
				var item = new MenuItemInfo(dish);
				itemInfoList.Add(item);
			}
		}

		protected override void SetMenuItem()
		{
			for (var i = 0; i < itemInfoList.Count; i++)
			{
				var dishData = itemInfoList[i].DishData;
				var count = dishData.Count;
				var sprite = dishData.GetIcon();

				itemListElement[i].NumText.text = count.ToString();
				itemListElement[i].Image.sprite = sprite;
			}
		}
	}
}
