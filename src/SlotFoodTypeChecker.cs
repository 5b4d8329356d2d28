/*
 * Decides whether a foodstuff may go in a slot. A Fixed slot needs that exact foodstuff. A
 * category slot needs a matching second- or first-level category, and a foodstuff without that
 * category never matches. Any other slot type accepts anything.
 */
using UnityEngine;

namespace BRIMELIN {
	/// <summary>
	/// 食材スロットに配置されている食材が
	/// 配置してよいものか確認するクラス
	/// </summary>
	public class SlotFoodTypeChecker : MonoBehaviour {

		/// <summary>
		/// 指定したスロットに配置できる種類の食材か
		/// </summary>
		public static bool IsMatchCategory(FoodstuffSlot slot, Foodstuff foodstuff) {

			if (slot.slotType == FoodstuffSlot.SlotType.Fixed) {
				return slot.foodstuff == foodstuff;
			}
			if (slot.slotType == FoodstuffSlot.SlotType.CategorySecond) {
				FoodstuffCategorySecond category = foodstuff.categorySecond;
				if (category == null) {
					return false;
				}
				return slot.categorySecond == category;
			}
			if (slot.slotType == FoodstuffSlot.SlotType.CategoryFirst) {
				FoodstuffCategoryFirst category = foodstuff.categoryFirst;
				if (category == null) {
					return false;
				}
				return slot.categoryFirst == category;
			}

			// Slot types other than the three checked, Free among them, accept every foodstuff.
			return true;
		}
	}
}
