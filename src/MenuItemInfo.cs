/*
 * Wraps either a foodstuff or a dish item for a list row; the constructor used decides which
 * property is set, and the other stays null.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class MenuItemInfo
	{
		ItemDataFoodstuff foodData;
		ItemDataDish dishData;

		public MenuItemInfo(ItemDataDish dishData)
		{
			this.dishData = dishData;
		}

		public MenuItemInfo(ItemDataFoodstuff foodData)
		{
			this.foodData = foodData;
		}

		public ItemDataDish DishData { get { return dishData; } }
		public ItemDataFoodstuff FoodData { get { return foodData; } }
	}
}
