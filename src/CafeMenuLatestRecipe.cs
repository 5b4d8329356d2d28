/*
 * Builds the scrolling list of dishes the player can put on the cafe menu. For each available
 * recipe it takes the last dish made, drops dishes already on the menu, filters by the selected
 * category tab and sorts. LoadMenuItem fills itemInfoList and sets CreateArrayLength. SetMenuItem
 * then fills one element per entry, so the two lists line up by index. Category changes, whether
 * by page keys or tab clicks, call Initialize to rebuild the whole list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN 
{
    // カフェメニューのレシピ一覧
	public class CafeMenuLatestRecipe : ItemListVertical<CafeMenuElement>
    {
        [SerializeField]
        MenuSortText sortText;
        // 料理の種類切り替え
        [SerializeField]
        MenuCategoryChanger categoryChanger;
        MenuCursorController cursorController;
        // アイテムリスト
        List<Dish> itemInfoList = new List<Dish>();

        public MenuCursorController CursorController
        {
            get
            {
                // Looked up on the base class's cursor object on first access, then cached.
                if (cursorController == null)
                {
                    cursorController = cursor.GetComponent<MenuCursorController>();
                }
                return cursorController;
            }
        }

        public List<Dish> ItemInfoList { get { return itemInfoList; } }

        // アイテムリストから今選択しているアイテムの情報を渡す
        public Dish GetSelectedDish()
        {
            // Returns null for an empty list; otherwise CurrentListIndex indexes itemInfoList.
            return itemInfoList.Count != 0 ? itemInfoList[CurrentListIndex] : null;
        }

        public void ChangeCategory(int sign)
        {
            categoryChanger.ChangeCategoryDish(sign);
            Initialize();
        }

        public bool UpdateClickChangeCategory()
        {
            if (categoryChanger.UpdateClickChangeCategoryDish())
            {
                Initialize();
                return true;
            }
            return false;
        }

        // リストをソートする
        public void Sort(int sign, bool isReload = true)
        {
            sortText.SetNext(sign);
            var sortType = sortText.CurrentType;
            // Sorts itemInfoList in place. LoadMenuItem passes false because it is still building
            // the list.
            MenuSortService.DishListSort(itemInfoList, sortType);
            if (isReload)
            {
                Reload();
            }
        }

        protected override void LoadMenuItem()
        {
            // アイテムリストを初期化する
            itemInfoList.Clear();

            // 使用可能なレシピリストを取得
            var availableList = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.FindAvailableResipes();

            for (int i = 0; i < availableList.Count; ++i)
            {
                var recipe = availableList[i];
                // 最後に作った料理を取得
                var cond = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);
                // Recipes that have never been cooked have no last dish and are skipped.
                var dish = cond.LastMadeDish;
                if (dish == null)
                {
                    continue;
                }
                // 料理は有効か
                if (dish.Recipe == null)
                {
                    continue;
                }

                var dishRecipe = dish.Recipe;
                // Availability is checked on the dish's own recipe, not only on the recipe the
                // loop started from.
                var dishCond = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(dishRecipe);
                // 料理のレシピは有効か
                if (!dishCond.Available)
                {
                    continue;
                }

                // 被っているレシピか
                if (IsAlreadyRegistered(dish))
                {
                    continue;
                }
                itemInfoList.Add(dish);
            }

            // ラジオボタン
            int currentDishIndex = categoryChanger.TabIcon.CurrentIndex;
            DishType dishType = categoryChanger.CategoryList.DishTypeList[currentDishIndex];
            // The filter's result replaces the field, so ItemInfoList returns that new list from
            // here on.
            itemInfoList = MenuFilterService.CategoryRecipeFilter(itemInfoList, dishType);

            // 並び変える
            Sort(0, false);

            // クリエイト用の配列の長さを設定
            CreateArrayLength = itemInfoList.Count;
        }

        protected override void SetMenuItem()
        {
            foreach (var item in menuItems)
            {
                item.Create(false);
            }

            // Relies on menuItems having CreateArrayLength entries, one per dish in itemInfoList.
            for (int i = 0; i < menuItems.Length; i++)
            {
                CafeMenuRecipeDetail spawnItem = menuItems[i].RecipeDetail;
                Dish currentItem = itemInfoList[i];
                spawnItem.SetRecipeInfo(currentItem);
            }
        }

        // 被っている料理か
        bool IsAlreadyRegistered(Dish lastDish)
        {
            // Compares against a copy of the cafe menu, skipping empty slots.
            var cafeMenuList = SingletonMonoBehaviour<CafeMenu>.Instance.CloneList();
            foreach (Dish dish in cafeMenuList)
            {
                if (dish == null)
                {
                    continue;
                }
                // 料理のレシピが一緒
                if (dish.Recipe == lastDish.Recipe)
                {
                    // 完全に一緒なら
                    return dish.Equals(lastDish);
                }
            }
            return false;
        }
    }
}
