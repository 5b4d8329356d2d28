/*
 * In-place sorting for menu lists. Recipes are sorted directly with List.Sort. Dishes and item
 * arrays are first wrapped in SortItem entries that hold the original index and precomputed keys;
 * the wrappers are sorted, and the elements are written back to the caller's list or array in the
 * new order. A sort type a method does not handle leaves the order unchanged. Keys are compared in
 * ascending order with secondary tie-breaks, and string keys use String.CompareTo, which is
 * culture-sensitive. Both List.Sort and Array.Sort are unstable, so fully equal entries may swap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// メニューリストのソート処理を行う静的クラス
    /// </summary>
    public static class MenuSortService
    {

        // 保有レシピ一覧での並び替えはレシピのIDで行わなければいけない
        // レシピIDが認証以上で使用するBuildIDに含まれることを保証しなければいけない

        /// <summary>
        /// レシピのリストをソートする
        /// </summary>
        /// <param name="recipeList">ソートする配列</param>
        /// <param name="sortType">ソートの種類</param>
        public static void RecipeItemListSort(List<RecipeItemInfo> recipeList, MenuSortText.SortType sortType)
        {
            switch (sortType)
            {
            case MenuSortText.SortType.Rank:
                // Rank only logs a warning and leaves the list as it is.
                Debug.LogWarning("Sort recipe by rank is old. Use sort by ID.");
                // ソートタイプ:ランク(旧)
                break;
            case MenuSortText.SortType.piece:
                // More pieces first (b is compared to a), then available before unavailable (bp -
                // ap), then ascending Rank; 5 pieces sort ahead of 3.
                recipeList.Sort((a, b) =>
                {
                    var ac = a.RecipePieceNum;
                    var bc = b.RecipePieceNum;

                    var comp = bc.CompareTo(ac);
                    if (comp == 0)
                    {
                        var ap = a.Available ? 1 : 0;
                        var bp = b.Available ? 1 : 0;
                        comp = bp - ap;
                    }

                    return comp == 0 ? a.Rank - b.Rank : comp;
                });
                break;
            case MenuSortText.SortType.Name:
                recipeList.Sort((a, b) =>
                {
                    // Sort names in ascending order, with Rank as the tie-break.
                    var aName = a.Recipe.GetSortName();
                    var bName = b.Recipe.GetSortName();

                    var comp = aName.CompareTo(bName);
                    return comp == 0 ? a.Rank - b.Rank : comp;
                } );
                break;
            case MenuSortText.SortType.ID:
                recipeList.Sort((a, b) =>
                {
                    // Ordered by the recipe's localized text ID, then Rank.
                    var aId = a.Recipe.localizedName.TextID;
                    var bId = b.Recipe.localizedName.TextID;

                    var comp = aId.CompareTo(bId);
                    return comp == 0 ? a.Rank - b.Rank : comp;
                });
                break;
            }
        }

        public static void DishListSort(List<Dish> dishList, MenuSortText.SortType sortType)
        {
            // The dish rank key includes FoodStuffBonus; count and addValue are 0 because no
            // comparer here uses them.
            SortItem<Dish>[] list = new SortItem<Dish>[dishList.Count];

            for (int i = 0; i < dishList.Count; i++)
            {
                var name = dishList[i].Recipe.GetSortName();
                var rank = dishList[i].Rank + dishList[i].FoodStuffBonus;
                list[i] = new SortItem<Dish>(dishList[i], i, name, 0, rank, 0);
            }

            switch (sortType)
            {
            case MenuSortText.SortType.ID:
                // Text ID, then the combined rank.
                Array.Sort(list, (a, b) =>
                {
                    var aId = a.item.Recipe.localizedName.TextID;
                    var bId = b.item.Recipe.localizedName.TextID;

                    var comp = aId.CompareTo(bId);

                    return comp == 0 ? (a.rank - b.rank) : comp;
                });
                break;
            // Ascending combined rank, then text ID.
            case MenuSortText.SortType.Rank:
                Array.Sort(list, (a, b) =>
                {
                    var comp = a.rank - b.rank;
                    if (comp == 0)
                    {
                        var aId = a.item.Recipe.localizedName.TextID;
                        var bId = b.item.Recipe.localizedName.TextID;
                        comp = aId.CompareTo(bId);
                    }

                    return comp;
                });
                break;
            // Sort name, then combined rank.
            case MenuSortText.SortType.Name:
                Array.Sort(list, (a, b) =>
                {
                    var comp = a.name.CompareTo(b.name);

                    return comp == 0 ? (a.rank - b.rank) : comp;
                });
                break;
            default:
                break;
            }

            // ソート後の配列のインデックス取得
            Dish[] newItemData = new Dish[list.Length];
            // Elements are gathered into a new array by originIndex before being written back,
            // because writing in place would overwrite entries not yet read; originIndex [2,0,1]
            // puts the old third element first.
            for (int i = 0; i < list.Length; i++)
            {
                var index = list[i].originIndex;
                newItemData[i] = dishList[index];
            }

            for (int i = 0; i < newItemData.Length; i++)
            {
                dishList[i] = newItemData[i];
            }
        }

        public static void ItemDataDishSort(ItemDataDish[] array, MenuSortText.SortType sortType)
        {
            var list = new SortItem<ItemDataDish>[array.Length];

            for (var i = 0; i < array.Length; i++)
            {
                // Rank comes from Rank(), and addValue holds the dish's FoodStuffBonus as the last
                // tie-break; count is stored, but Count falls to default here.
                var name = array[i].Dish.Recipe.GetSortName();
                var count = array[i].Count;
                var rank = array[i].Rank();
                var bonus = array[i].Dish.FoodStuffBonus;
                list[i] = new SortItem<ItemDataDish>(array[i], i, name, count, rank, bonus);
            }

            switch (sortType)
            {
            case MenuSortText.SortType.ID:
                // Text ID, then rank, then bonus; each key is used only when the ones before it
                // tie.
                Array.Sort(list, (a, b) =>
                {
                    var aId = a.item.Dish.Recipe.localizedName.TextID;
                    var bId = b.item.Dish.Recipe.localizedName.TextID;

                    var comp = aId.CompareTo(bId);
                    if (comp == 0)
                    {
                        comp = a.rank - b.rank;
                    }

                    if (comp == 0)
                    {
                        comp = a.addValue - b.addValue;
                    }

                    return comp;
                });
                break;
            case MenuSortText.SortType.Rank:
                // Rank, then text ID, then bonus.
                Array.Sort(list, (a, b) =>
                {
                    var comp = a.rank - b.rank;
                    if (comp == 0)
                    {
                        var aId = a.item.Dish.Recipe.localizedName.TextID;
                        var bId = b.item.Dish.Recipe.localizedName.TextID;
                        comp = aId.CompareTo(bId);
                    }
                    if (comp == 0)
                    {
                        comp = a.addValue - b.addValue;
                    }

                    return comp;
                });
                break;
            case MenuSortText.SortType.Name:
                // Sort name, then rank, then bonus.
                Array.Sort(list, (a, b) =>
                {
                    var comp = a.name.CompareTo(b.name);
                    if (comp == 0)
                    {
                        comp = a.rank - b.rank;
                    }

                    if (comp == 0)
                    {
                        comp = a.addValue - b.addValue;
                    }

                    return comp;
                });
                break;
            default:
                break;
            }

            // ソート後の配列のインデックス取得
            ItemDataDish[] newItemData = new ItemDataDish[list.Length];
            // The same write-back by originIndex as for dishes.
            for (var i = 0; i < list.Length; i++)
            {
                var index = list[i].originIndex;
                newItemData[i] = array[index];
            }

            for (var i = 0; i < newItemData.Length; i++)
            {
                array[i] = newItemData[i];
            }
        }

        public static void ItemDataFoodStuffSort(ItemDataFoodstuff[] array, MenuSortText.SortType sortType)
        {
            var list = new SortItem<ItemDataFoodstuff>[array.Length];

            for (var i = 0; i < array.Length; i++)
            {
                // Foodstuff entries take their name from the produced foodstuff and addValue from
                // AddValueRank(); ID falls to default here.
                var name = array[i].ProducedFoodstuff.Foodstuff.GetSortName();
                var count = array[i].Count;
                var rank = array[i].Rank();
                var bonus = array[i].AddValueRank();
                list[i] = new SortItem<ItemDataFoodstuff>(array[i], i, name, count, rank, bonus);
            }

            switch (sortType)
            {
            case MenuSortText.SortType.Rank:
                // Rank, then name, then added-value rank.
                Array.Sort(list, (a, b) =>
                {
                    var comp = a.rank - b.rank;
                    if (comp == 0)
                    {
                        comp = a.name.CompareTo(b.name);
                    }
                    if (comp == 0)
                    {
                        comp = a.addValue - b.addValue;
                    }

                    return comp;
                });
                break;
            case MenuSortText.SortType.Name:
                // Name, then added-value rank; rank is not consulted.
                Array.Sort(list, (a, b) =>
                {
                    var comp = a.name.CompareTo(b.name);
                    return comp == 0 ? a.addValue - b.addValue : comp;
                });
                break;
            case MenuSortText.SortType.Count:
                // Ascending count, then name, then added-value rank.
                Array.Sort(list, (a, b) =>
                {
                    var comp = a.count - b.count;
                    if (comp == 0)
                    {
                        comp = a.name.CompareTo(b.name);
                    }
                    if (comp == 0)
                    {
                        comp = a.addValue - b.addValue;
                    }

                    return comp;
                });
                break;
            default:
                break;
            }

            // ソート後の配列のインデックス取得
            ItemDataFoodstuff[] newItemData = new ItemDataFoodstuff[list.Length];
            // The same write-back by originIndex as for dishes.
            for (var i = 0; i < list.Length; i++)
            {
                var index = list[i].originIndex;
                newItemData[i] = array[index];
            }

            for (var i = 0; i < newItemData.Length; i++)
            {
                array[i] = newItemData[i];
            }
        }

        /// <summary>
        /// Pairs an element with its position before sorting and its precomputed keys; originIndex
        /// is what the write-back uses.
        /// </summary>
        public class SortItem<T>
        {
            public T item;
            public int originIndex;
            public string name;
            public int count;
            public int rank;
            public int addValue;
            public string id;

            public SortItem(T item, int index, string name, int count, int rank, int addValue)
            {
                this.item = item;
                originIndex = index;
                this.name = name;
                this.count = count;
                this.rank = rank;
                this.addValue = addValue;
            }
        }
    }
}
