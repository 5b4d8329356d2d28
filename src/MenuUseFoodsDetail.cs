/*
 * Fills the slot windows that show which foods a dish or recipe uses. SetInfo(Dish) shows each
 * used foodstuff and then the hidden flavor, using a compatible item when CookingService finds
 * one, along with a stock count taken from the inventory. SetInfo(RecipeItemInfo, bool) walks the
 * slots in SlotOrder and shows each one as locked, free, a slot frame icon, or a specific food,
 * depending on unlock state, slot type and whether it is the base recipe.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 調理時に指定料理で使用する食材の詳細windowの表示処理
    /// </summary>
    public class MenuUseFoodsDetail : MonoBehaviour
    {
        [SerializeField]
        private LocalizedTextReference textReference;

        /// <summary>
        /// Read in step with useFoodWindows by index, so it needs at least as many entries as there
        /// are windows.
        /// </summary>
        [SerializeField]
        private RecipeItemInfo.FoodReplacement[] SlotOrder;

        // 最大食材スロットと同じだけ
        [SerializeField]
        private SupportWindowSetter[] useFoodWindows;

        [SerializeField]
        private Sprite freeIcon;

        /// <summary>
        /// Stock-count format; for example, 3 items in the inventory give "×3".
        /// </summary>
        private static readonly string SupportTextNum = "×{0}";

        /// <summary>
        /// Foods fill windows 0 to n-1 and the hidden flavor goes in window n, so useFoodWindows
        /// needs at least n+1 entries.
        /// </summary>
        public void SetInfo(Dish dish)
        {
            // 旧形式のWindowと同じ順番で呼ばないとだめ
            var producedFoodstuffs = dish.UsedFoodstuffs;
            for (int i = 0; i < producedFoodstuffs.Length; i++)
            {
                SetFoodAlternative(producedFoodstuffs[i], i);
            }
            SetFoodAlternative(dish.UsedHiddenFlavor, producedFoodstuffs.Length);
        }

        public void SetInfo(RecipeItemInfo itemInfo, bool isBaseRecipe)
        {
            // Sets the ID on the shared reference before the lookup; the resulting text labels
            // free slots and unlocked secret slots.
            textReference.TextID = "MainMenuRecipe_Necessary01";
            var freeText = LocalizedTextRepository.Find(textReference);

            for (int i = 0; i < useFoodWindows.Length; i++)
            {
                var replace = SlotOrder[i];
                var foodInfo = itemInfo.GetRequiredFoodInfo(replace);
                
                var isUnlocked = foodInfo.IsUnlocked;
                // A secret slot shows only the free icon and text once unlocked, never a specific
                // food.
                if (replace == RecipeItemInfo.FoodReplacement.Secret)
                {
                    if (isUnlocked)
                    {
                        useFoodWindows[i].SetInfo(freeIcon, freeText);
                    }
                    else
                    {
                        useFoodWindows[i].SetWindowLocked();
                    }
                }
                else
                {
                    if (!isUnlocked)
                    {
                        useFoodWindows[i].SetWindowLocked();
                    }
                    else
                    {
                        // The recipe slot is found by casting the replacement value to an int, so
                        // the enum order must match the order of Recipe.slots.
                        var slot = itemInfo.Recipe.slots[(int) replace];
                        var type = foodInfo.Type;
                        if (type == FoodstuffSlot.SlotType.Fixed)
                        {
                            SetFoodInfo(i, foodInfo, slot, type, isBaseRecipe);
                        }
                        else
                        {
                            // 追加食材が解放されていれば
                            if (foodInfo.IsSetFood && (!isBaseRecipe))
                            {
                                SetFoodInfo(i, foodInfo, slot, type, false);
                            }
                            else
                            {
                                var isFree = type == FoodstuffSlot.SlotType.Free;
                                var icon = isFree ? freeIcon : slot.GetFlameIcon();
                                var name = freeText;
                                if (!isFree)
                                {
                                    name = isBaseRecipe ? slot.GetLocalizedName() : foodInfo.Name;
                                }
                                useFoodWindows[i].SetInfo(icon, name);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the slot foodstuff's name for the base recipe and the food info's name otherwise.
        /// Fixed slots take the icon from the slot's foodstuff and other types from the food info.
        /// The description line is left empty.
        /// </summary>
        private void SetFoodInfo(int windowIndex, RequiredFoodInfo foodInfo, FoodstuffSlot slot, FoodstuffSlot.SlotType type, bool isBaseRecipe)
        {
            var name = isBaseRecipe ? slot.foodstuff.GetLocalizedName() : foodInfo.Name;
            var description = String.Empty;
            var taste = foodInfo.Flavor;
            var icon = type == FoodstuffSlot.SlotType.Fixed ? slot.foodstuff.icon : foodInfo.Icon;
            var rank = foodInfo.Rank;
            var addedValue = foodInfo.AddedValue;

            useFoodWindows[windowIndex].SetFoodInfo(icon, name, description, rank, addedValue, taste);
        }


        /// <summary>
        /// Prefers the compatible item CookingService returns and falls back to the dish's own food
        /// when it returns null.
        /// </summary>
        private void SetFoodAlternative(ProducedFoodstuff food, int index)
        {
            ItemDataFoodstuff foodItem = CookingService.GetCompatibleFoodItem(food, false, 1);
            ProducedFoodstuff compatibleFood;
            if (foodItem != null)
            {
                compatibleFood = foodItem.ProducedFoodstuff;
            }
            else
            {
                compatibleFood = food;
            }
            SetFood(compatibleFood, index);
        }

        /// <summary>
        /// A missing food or foodstuff leaves the window in its default state. Otherwise the
        /// inventory is searched with a one-count copy of the food, and a missing entry shows "×0".
        /// </summary>
        private void SetFood(ProducedFoodstuff food, int index)
        {
            if (food == null || food.Foodstuff == null)
            {
                // 食材未選択
                useFoodWindows[index].SetWindowDefaultOnly();
                return;
            }
            var name = food.GetLocalizedName();
            var icon = food.Foodstuff.icon;
            var rank = food.Foodstuff.rank;
            var addedValue = food.AddedValue.addedValue;
            var taste = food.Foodstuff.taste.GetLocalizedName();

            int foodCount = 0;
            ItemDataFoodstuff food2 = new ItemDataFoodstuff(food, 1);
            ItemDataFoodstuff inventoryItem = ItemInventory.Instance.FindFoodstuff(food2, false);
            if (inventoryItem != null)
            {
                foodCount = inventoryItem.Count;
            }
            var stockText = String.Format(SupportTextNum, foodCount);

            useFoodWindows[index].SetFoodInfo(icon, name, stockText, rank, addedValue, taste);
        }
    }
}
