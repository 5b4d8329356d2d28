/*
 * Describes one required ingredient of a recipe. It is backed either by an already produced food
 * instance or by the recipe slot it fills. Display getters try the produced food first, then the
 * slot, and otherwise return an empty string, null or 0. Count, IsUnlocked and Replacement are
 * plain stored values set by callers.
 */
using UnityEngine;

namespace BRIMELIN {

	/// <summary>
	/// 必要食材の情報を格納するクラス
	/// </summary>
	public class RequiredFoodInfo {
		// 必要食材オブジェクトへの参照
		ProducedFoodstuff foodStuff;

		// この必要食材で表現する元の情報
		RecipeItemInfo.FoodReplacement replacement;

		// 配置されているスロット
		FoodstuffSlot slot;

		// 必要食材の個数
		int count = 0;

		// 食材カードを解放するか
		bool isUnlocked = false;

		/// <summary>
		/// 自分が属する状態
		/// </summary>
		public RecipeItemInfo.FoodReplacement Replacement {
			get { return replacement; }
			set { replacement = value; }
		}

		/// <summary>
		/// 食材名
		/// </summary>
		public string Name {
			get {
				if (foodStuff != null) {
					return foodStuff.GetLocalizedName();
				}
				if (slot != null) {
					return slot.GetLocalizedName();
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 食材のアイコン画像
		/// </summary>
		public Sprite Icon {
			get {
				if (foodStuff != null) {
					return foodStuff.Foodstuff.icon;
				}
				if (slot != null) {
					return slot.GetIcon();
				}
				return null;
			}
		}

		/// <summary>
		/// 食材のランク
		/// </summary>
		public int Rank {
			get {
				if (foodStuff != null) {
					return foodStuff.Foodstuff.rank;
				}
				if (slot != null) {
					return slot.GetRank();
				}
				return 0;
			}
		}

		/// <summary>
		/// レシピ内で追加されている値
		/// </summary>
		public int AddedValue {
			get {
				if (foodStuff != null) {
					// Only a produced food carries an added value; a slot alone yields 0.
					return foodStuff.AddedValue.addedValue;
				}
				return 0;
			}
		}

		/// <summary>
		/// 個数
		/// </summary>
		public int Count {
			get { return count; }
			set { count = value; }
		}

		/// <summary>
		/// 食材を解放するか
		/// </summary>
		public bool IsUnlocked {
			get { return isUnlocked; }
			set { isUnlocked = value; }
		}

		/// <summary>
		/// 作り置きされた食材かのフラグ
		/// </summary>
		public bool IsSetFood {
			// True exactly when a produced food instance is attached, which is also what makes the
			// getters above prefer it.
			get { return foodStuff != null; }
		}

		/// <summary>
		/// 属性
		/// </summary>
		public string Flavor {
			// A slot only supplies a flavor when it is Fixed, because only then is its foodstuff
			// read; category and free slots return an empty string.
			get {
				if (foodStuff != null) {
					return foodStuff.Foodstuff.taste.GetLocalizedName();
				} else if (slot != null && slot.slotType == FoodstuffSlot.SlotType.Fixed) {
					return slot.foodstuff.taste.GetLocalizedName();
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// 指定時の食材の種類
		/// </summary>
		public FoodstuffSlot.SlotType Type {
			// A missing slot reports Free. The setter writes into the referenced slot object
			// itself, so every holder of that slot sees the change, and it does nothing without a
			// slot.
			get { return slot == null ? FoodstuffSlot.SlotType.Free : slot.slotType; }
			set { if (slot != null) slot.slotType = value; }
		}

		/// <summary>
		/// 必要食材の所属するスロット
		/// </summary>
		public FoodstuffSlot Slot {
			get { return slot; }
			set { slot = value; }
		}

		/// <summary>
		/// 先に作成した料理インスタンスがある場合は保管する
		/// </summary>
		public ProducedFoodstuff Food {
			get { return foodStuff; }
			set { foodStuff = value; }
		}
	}
}
