/*
 * Keeps a vertical list of cafe-menu dishes in step with the CafeMenu singleton, which holds the
 * stored menu. LoadMenuItem copies the usable dishes into itemInfoList and sizes the list, and
 * SetMenuItem fills the elements from it; ReloadList runs both around element creation and
 * scrolling. While the menu has a free entry, slot 0 of the visible list is an extra add slot, so
 * GetCurrentAdjustIndex shifts cursor positions by one before they index itemInfoList. SetDish
 * writes into CafeMenu, normalizes it with AdjustArray and reloads.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
    public class CafeMenuList : ItemListVertical<CafeMenuElement>
    {
        private MenuCursorController cursorController;
        private List<Dish> itemInfoList = new List<Dish>();

        /// <summary>
        /// Puts the add slot at index 0; when false, SetMenuItem enables the slot after the last
        /// dish instead and GetCurrentAdjustIndex applies no shift.
        /// </summary>
        private readonly bool IsAddMenuTop = true;

        public MenuCursorController CursorController
        {
            get
            {
                // Looked up from cursor on first access and cached for later calls.
                if (cursorController == null)
                {
                    cursorController = cursor.GetComponent<MenuCursorController>();
                }
                return cursorController;
            }
        }

        public List<Dish> ItemInfoList
        {
            get
            {
                return itemInfoList;
            }
        }

        /// <summary>
        /// There are three cases. With isOverride, the dish replaces the entry holding the same
        /// Recipe, and nothing changes if there is none, because ChangeDish rejects -1. On the add
        /// slot, the dish is pushed to the front of the menu. Otherwise it replaces the selected
        /// dish. Every path ends in ChangeDish, which also reloads the list.
        /// </summary>
        public void SetDish(Dish dish, bool isOverride = false)
        {
            int index = 0;

            // 上書きするかどうか
            if (isOverride)
            {
                // すでに登録されているレシピならそれを上書き
                index = GetSameRecipeIndex(dish.Recipe);
            }
            else if (IsSelectEmpty())
            {
                // 追加ならレシピを追加
                AddDish(dish);
            }
            else
            {
                // 追加で現在のインデックスがサムネイル１だったら書き換え対象のインデックスをずらす
                index = GetCurrentAdjustIndex();
            }

            // On the add path index stays 0, so the dish AddDish put at the front is written there
            // again before AdjustArray and the reload.
            ChangeDish(index, dish);
        }

        public Dish GetSelectedDish()
        {
            bool isEmpty = false;
            // Returns null when there are no dishes or the cursor is on the add slot.
            if (itemInfoList.Count == 0 || IsSelectEmpty())
            {
                isEmpty = true;
            }

            if (isEmpty)
            {
                return null;
            }

            // 現在の選択肢から実際のリストのインデックスを取得
            int index = GetCurrentAdjustIndex();
            // Relies on the guard above, since on the add slot the shifted index would be -1.
            return itemInfoList[index];
        }

        public void InitList()
        {
            Initialize();
        }

        public void ReloadList()
        {
            // LoadMenuItem runs first because it rebuilds itemInfoList, sets CreateArrayLength and
            // clamps currentListIndex, which the later steps depend on.
            LoadMenuItem();
            CreateMenuItemObject();
            SetMenuItem();
            CalcScroll();
        }

        /// <summary>
        /// The add slot is the element without a RecipeDetail; SetMenuItem also skips such elements
        /// when handing out dishes.
        /// </summary>
        public bool IsSelectEmpty()
        {
            return menuItems[currentListIndex].RecipeDetail == null;
        }

        public bool IsExistSameRecipe(Recipe recipe)
        {
            return GetSameRecipeIndex(recipe) >= 0;
        }

        /// <summary>
        /// Returns the first position in itemInfoList whose Recipe equals the given one, or -1 when
        /// none does.
        /// </summary>
        private int GetSameRecipeIndex(Recipe recipe)
        {
            int index = GetCurrentAdjustIndex();
            bool isSelectEmpty = IsSelectEmpty();

            //  リストを先頭から見て指定したレシピと同じかどうか検査する
            for (int i = 0; i < itemInfoList.Count; i++)
            {
                if (itemInfoList[i].Recipe == recipe)
                {
                    return i;
                }
            }

            return -1;
        }

        protected override void LoadMenuItem()
        {
            // サムネリストはゲーム途中で変更になる可能性があるので、作り直す
            itemInfoList.Clear();

            // Entries that are null or have no Recipe are skipped, so itemInfoList holds only
            // usable dishes, in menu order.
            int length = SingletonMonoBehaviour<CafeMenu>.Instance.Length;
            for (int i = 0; i < length; i++)
            {
                var dish = SingletonMonoBehaviour<CafeMenu>.Instance[i];
                // nullチェックと整合性チェック
                if (dish != null && dish.Recipe)
                {
                    itemInfoList.Add(SingletonMonoBehaviour<CafeMenu>.Instance[i]);
                }
            }

            // 表示するレシピの数とサムネの数のうち小さい方
            int infoCount = itemInfoList.Count;
            int dishMax = SingletonMonoBehaviour<CafeMenu>.Instance.Length;
            // One slot per dish plus the add slot, capped at the menu capacity. With capacity 5,
            // three dishes give 4 slots, and five dishes give 5 slots with no add slot.
            int lengthMax = (infoCount + 1) <= dishMax ? (infoCount + 1) : dishMax;
            CreateArrayLength = lengthMax;

            // 選択インデックスがリスト外なら末尾に合わせる
            if (currentListIndex >= CreateArrayLength)
            {
                // Keeps the cursor in range after the list shrinks, for example from slot 4 to
                // slot 3 when a dish is removed.
                currentListIndex = CreateArrayLength - 1;
            }
        }

        protected override void SetMenuItem()
        {
            int infoCount = itemInfoList.Count;
            int dishMax = SingletonMonoBehaviour<CafeMenu>.Instance.Length;
            // 表示するレシピの数とサムネの数のうち小さい方
            int lengthMax = (infoCount + 1) <= dishMax ? (infoCount + 1) : dishMax;

            //　１枚見る
            for (int i = 0; i < menuItems.Length; i++)
            {
                bool isEnable = false;

                if (IsAddMenuTop)
                {
                    // The add slot is enabled only while the menu is not full.
                    isEnable = (i == 0) && !(infoCount == dishMax);
                }
                else
                {
                    isEnable = (i + 1 == lengthMax) && !(infoCount == dishMax);
                }

                menuItems[i].Create(isEnable);
            }

            // サムネに表示するリストのインデックスを取得する
            int infoIndex = 0;
            // infoIndex advances only on elements that take a dish, so with the add slot at index
            // 0, element 1 shows itemInfoList[0].
            for (int i = 0; i < menuItems.Length; i++)
            {
                CafeMenuRecipeDetail recipe = menuItems[i].RecipeDetail;
                if (recipe == null)
                {
                    continue;
                }

                Dish dish = itemInfoList[infoIndex];
                recipe.SetRecipeInfo(dish);
                infoIndex++;
            }
        }

        /// <summary>
        /// Converts the cursor position into an itemInfoList index; an empty list maps to 0.
        /// </summary>
        private int GetCurrentAdjustIndex()
        {
            if (itemInfoList.Count == 0)
            {
                return 0;
            }

            int index = currentListIndex;

            // ヒント表示分をずらす
            if (IsAddMenuTop)
            {
                // With capacity 5, three dishes and the cursor on 1, the result is 0. When the
                // menu is full there is no add slot and the index is unchanged.
                index = (itemInfoList.Count == SingletonMonoBehaviour<CafeMenu>.Instance.Length) ? index : index - 1;
            }

            return index;
        }

        /// <summary>
        /// Shifts the menu down by one with the new dish at the front. The menu keeps its length,
        /// so the last entry falls off: [A, B, empty] plus D becomes [D, A, B].
        /// </summary>
        private void AddDish(Dish dish)
        {
            List<Dish> cloneList = SingletonMonoBehaviour<CafeMenu>.Instance.CloneList();
            int length = cloneList.Count;
            cloneList.Insert(0, dish);

            // 先頭から表示メニュー数まで取り出し・上書きする
            for (int i = 0; i < length; i++)
            {
                SingletonMonoBehaviour<CafeMenu>.Instance[i] = cloneList[i];
            }
        }

        private void ChangeDish(int index, Dish dish)
        {
            // Out-of-range indexes, including -1 from a failed recipe search, leave the menu
            // unchanged and skip the reload.
            if (index >= SingletonMonoBehaviour<CafeMenu>.Instance.Length || index < 0)
            {
                return;
            }

            SingletonMonoBehaviour<CafeMenu>.Instance[index] = dish;
            // AdjustArray runs before ReloadList so the reload reads the adjusted menu.
            SingletonMonoBehaviour<CafeMenu>.Instance.AdjustArray();
            ReloadList();
        }
    }
}
