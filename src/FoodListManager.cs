/*
 * Drives the stock-food picker that swaps one required ingredient of the recipe chosen in the
 * recipe list. ReloadItemFoodList reads the required food under the detail cursor, copies that
 * slot's filters into the item list, rebuilds the list, opens the matching category tab and marks
 * the food now filling the slot. Update then polls input each frame in a fixed priority: cancel,
 * decide or click, category paging, sort, and finally cursor movement by keys, mouse hover or
 * scroll bar. Category changes work only while the slot is of the Free type, a flag kept in
 * isFreeSlot between reloads.
 */
namespace BRIMELIN
{
	using UnityEngine;
	using UnityEngine.Serialization;

	public class FoodListManager : MonoBehaviour
	{
		[SerializeField]
		private string controllerUIName = string.Empty;

		[SerializeField]
		private RecipeListManager recipeListManager = null;

		[SerializeField]
		private MenuFoodDetail menuFoodDetail = null;

		[SerializeField]
		private ControllerUIChanger uiChanger = null;

		[SerializeField]
		private MenuCategoryChanger categoryChanger = null;

		[SerializeField]
		[FormerlySerializedAs("playerFoodList")]
		private MenuItemFoodList itemFoodList = null;

		/// <summary>
		/// Set by ReloadItemFoodList. It gates the page-left, page-right and click category
		/// switches in Update, so a non-Free slot keeps the list on the tab its filters chose.
		/// </summary>
		private bool isFreeSlot;

		/// <summary>
		/// Hides or shows the list cursor and its background, then refreshes the info display
		/// through the list's SetInfo.
		/// </summary>
		public void CursorEnable(bool isEnable)
		{
			this.itemFoodList.SetCursorEnable(isEnable);

			this.itemFoodList.SetInfo();
		}

		public void InitFoodList()
		{
			// The list type is set before the reload because Initialize, reached through
			// ReloadItemFoodList, rebuilds the list contents.
			this.itemFoodList.SetListType(MenuItemFoodList.ListType.Stock, false);

			this.ReloadItemFoodList();

			// Initialize disables the check mark Image, so only its GameObject is activated here.
			this.itemFoodList.CheckMark.gameObject.SetActive(true);
		}

		public void ReloadItemFoodList()
		{
			RecipeItemInfo currentSelectRecipe = this.recipeListManager.GetCurrentRecipe();

			int detailIndex = this.menuFoodDetail.CurrentCursorIndex;

			// RequiredFoods is indexed by the detail cursor, so that index must lie within this
			// recipe's required food count.
			RequiredFoodInfo selectedRequiredFood = currentSelectRecipe.RequiredFoods[detailIndex];

			FoodstuffSlot slot = selectedRequiredFood.Slot;

			// A null slot clears all three filters. They are assigned before Initialize so the
			// rebuild below sees them.
			this.itemFoodList.FilterFoodstuff = slot == null ? null : slot.foodstuff;
			this.itemFoodList.FilterCategoryFirst = slot == null ? null : slot.categoryFirst;
			this.itemFoodList.FilterCategorySecond = slot == null ? null : slot.categorySecond;

			this.itemFoodList.Initialize();

			this.isFreeSlot = selectedRequiredFood.Type == FoodstuffSlot.SlotType.Free;

			// 食材情報からタブを決めて、そのタブを開く
			this.categoryChanger.TabIcon.SetFoodTabIcon(this.itemFoodList.FilterFoodstuff, this.itemFoodList.FilterCategoryFirst, this.itemFoodList.FilterCategorySecond, true);

			// Passes true so the check-mark placement also applies its index, unlike the calls
			// from Update, which use the default false.
			this.SetCheckMarkFromFood(true);
		}

		/// <summary>
		/// 現在の食材に対応するアイテムにチェックマークを合わせる
		/// </summary>
		public void SetCheckMarkFromFood(bool isApplyIndex = false)
		{
			// Resolves the food currently placed in the slot named by the required food's
			// Replacement and asks the list to mark that item.
			RecipeItemInfo currentRecipe = this.recipeListManager.GetCurrentRecipe();

			int detailIndex = this.menuFoodDetail.CurrentCursorIndex;

			RequiredFoodInfo requiredFoodInfo = currentRecipe.RequiredFoods[detailIndex];

			ProducedFoodstuff currentFood = currentRecipe.GetSlotFood(requiredFoodInfo.Replacement);

			this.itemFoodList.SetCheckMarkToSelected(currentFood, isApplyIndex);
		}

		private void OnEnable()
		{
			this.uiChanger.SetControllerUIs(this.controllerUIName);
		}

		private void Update()
		{
			// 変更キャンセル
			if (InputHelper.GetButtonDown(InputAlias.Cancel))
			{
				// Cancel hides the cursor, disables the detail panel and restores the recipe-list
				// controller hints without changing the food.
				this.CursorEnable(false);

				this.menuFoodDetail.SetEnable(false, false);

				this.uiChanger.SetControllerUIs("RecipeListSetFood");

				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
			}
			// 食材選択
			else if (InputHelper.GetButtonDown(InputAlias.Decide) || this.itemFoodList.MouseClickOnSelectButton())
			{
				// The Decide key and a mouse click on the select button share this path. The
				// decide sound below plays even when SetSelectedFood returns early.
				this.SetSelectedFood();

				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
			}
			// カテゴリ切り替え
			else if (InputHelper.PageRightDown())
			{
				// On a non-Free slot the page key is consumed: Update returns without reaching
				// list movement or playing a sound.
				if (this.isFreeSlot == false)
				{
					return;
				}

				this.categoryChanger.ChangeCategoryFood(this.itemFoodList, 1);

				this.SetCheckMarkFromFood();

				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
			}
			else if (InputHelper.PageLeftDown())
			{
				if (this.isFreeSlot == false)
				{
					return;
				}

				this.categoryChanger.ChangeCategoryFood(this.itemFoodList, -1);

				this.SetCheckMarkFromFood();

				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
			}
			else if (this.UpdateClickChangeCategoryFood())
			{
				this.SetCheckMarkFromFood();

				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
			}
			else if (InputHelper.GetButtonDown(InputAlias.Sort))
			{
				// Sorting reorders the items, so the check mark is recomputed from the slot's food
				// instead of being left at its old index.
				this.itemFoodList.SortItems(1, true);

				this.SetCheckMarkFromFood();

				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
			}
			// リスト操作
			else
			{
				// Both axis helpers are updated before either is tested. When both repeat in the
				// same frame, the vertical move wins.
				InputHelper.Vertical.Update();

				InputHelper.Horizontal.Update();

				if (InputHelper.Vertical.PressedInterval())
				{
					this.itemFoodList.UpdateListVertical();

					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				}
				else if (InputHelper.Horizontal.PressedInterval())
				{
					this.itemFoodList.UpdateListHorizontal();

					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				}
				else if (this.itemFoodList.UpdateMouseOverlapCursorIndex())
				{
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				}
				else if (this.itemFoodList.UpdateScrollBarClick())
				{
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				}
			}
		}

		/// <summary>
		/// Applies the highlighted item to the detail panel. An empty selection or a change the
		/// panel rejects leaves the list open with the cursor unchanged. On success, the check mark
		/// moves to the chosen index and control returns to the recipe list, as with cancel.
		/// </summary>
		private void SetSelectedFood()
		{
			ItemDataFoodstuff selectedFood = this.itemFoodList.GetSelectedItem();

			if (selectedFood == null)
			{
				return;
			}

			bool result = this.menuFoodDetail.ChangeSelectedFood(selectedFood);

			if (result == false)
			{
				return;
			}

			this.itemFoodList.SetCheckMark(this.itemFoodList.CurrentListIndex);

			this.CursorEnable(false);

			this.menuFoodDetail.SetEnable(false, false);

			this.uiChanger.SetControllerUIs("RecipeListSetFood");
		}

		/// <summary>
		/// Returns true only when the slot is Free and a click changed the category, after the
		/// slot's food has been re-marked.
		/// </summary>
		private bool UpdateClickChangeCategoryFood()
		{
			if (this.isFreeSlot == false)
			{
				return false;
			}

			bool isChangeFood = this.categoryChanger.UpdateClickChangeCategoryFood(this.itemFoodList);

			if (isChangeFood == false)
			{
				return false;
			}

			this.SetCheckMarkFromFood();

			return true;
		}
	}
}
