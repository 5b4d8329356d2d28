/*
 * Moves the dish or food category tab by a step, to an index, or to a clicked tab. Each change
 * wraps around the category list and updates the tab icon. Food changes also reset the item list's
 * filters and reinitialize it.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class MenuCategoryChanger : MonoBehaviour
	{
		[SerializeField]
		private MenuTabIconFilter tabIcon = null;
		public MenuTabIconFilter TabIcon { get { return tabIcon; } }

		[SerializeField]
		private MenuTabCategoryList categoryList = null;
		public MenuTabCategoryList CategoryList { get { return categoryList; } }

		// 料理のカテゴリ変更
		public void ChangeCategoryDish(int sign)
		{
			int category = TabIcon.CurrentIndex;
			category += sign;
			ChangeCategoryDishDirect(category);
		}

		public void ChangeCategoryDishDirect(int index)
		{
			var dishTypeList = CategoryList.DishTypeList;

			// Wraps the index into range: with 5 dish types, -1 becomes 4 and 5 becomes 0. This
			// holds for any index not below minus the length.
			index = (index + dishTypeList.Length) % dishTypeList.Length;
			TabIcon.SetDishTabIcon(dishTypeList[index]);
		}

		// 食材のカテゴリ変更
		public void ChangeCategoryFood(MenuItemFoodList itemList, int sign)
		{
			int index = tabIcon.CurrentIndex;
			index += sign;
			ChangeCategoryFoodDirect(itemList, index);
		}

		public void ChangeCategoryFoodDirect(MenuItemFoodList itemList, int index)
		{
			var categoryFirstList = categoryList.CategoryFirst;
			int count = categoryFirstList.Length;
			index = (index + count) % count;
			// Only the first-level category filter stays set; the foodstuff and second-level
			// filters are cleared before Initialize rebuilds the list.
			itemList.FilterFoodstuff = null;
			itemList.FilterCategoryFirst = categoryFirstList[index];
			itemList.FilterCategorySecond = null;
			itemList.Initialize();

			tabIcon.SetFoodTabIcon(null, categoryFirstList[index], null, false);
		}

		/// <summary>
		/// タブがクリックされている時に食材のカテゴリを変える
		/// カテゴリが変わったかどうかのフラグをreturn
		/// </summary>
		public bool UpdateClickChangeCategoryFood(MenuItemFoodList itemList)
		{
			int clickCategory = TabIcon.GetClickCategory();
			// A negative value means no tab was clicked. Clicking the tab already shown changes
			// nothing and returns false.
			if (clickCategory >= 0 && clickCategory != tabIcon.CurrentIndex)
			{
				ChangeCategoryFoodDirect(itemList, clickCategory); // 変更
				return true;
			}
			return false;
		}

		public bool UpdateClickChangeCategoryDish()
		{
			int clickCategory = TabIcon.GetClickCategory();
			if (clickCategory >= 0 && clickCategory != tabIcon.CurrentIndex)
			{
				ChangeCategoryDishDirect(clickCategory); // 変更
				return true;
			}
			return false;
		}
	}
}
