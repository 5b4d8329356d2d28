/*
 * Data asset holding first-level foodstuff categories and dish types, both from serialization and
 * exposed read-only as the stored arrays.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenuAttribute(menuName = "BRIMELIN/Menu/Data/MenuTabCategoryList")]
	public class MenuTabCategoryList : ScriptableObject
	{
		[ImportableObjectReference]
		[SerializeField]
		private FoodstuffCategoryFirst[] categoryFirst;

		[ImportableObjectReference]
		[SerializeField]
		private DishType[] dishTypeList;

		public FoodstuffCategoryFirst[] CategoryFirst => categoryFirst;

		public DishType[] DishTypeList => dishTypeList;
	}
}
