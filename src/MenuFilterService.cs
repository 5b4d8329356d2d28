/*
 * Narrows dish collections to those whose recipe has a given DishType. A null filter returns the
 * input collection itself rather than a filtered copy.
 */
using System;
using System.Collections.Generic;

namespace BRIMELIN
{
    public static class MenuFilterService
    {
        public static List<Dish> CategoryRecipeFilter(List<Dish> dishList, DishType filterType)
        {
            if (filterType == null)
            {
                return dishList;
            }

            // FindAll always builds a new list, so an input with no matching dish yields an empty
            // list, never null.
            List<Dish> filtered = dishList.FindAll(item => item.Recipe.dishType == filterType);

            return filtered;
        }

        public static ItemDataDish[] CategoryRecipeFilter(ItemDataDish[] data, DishType filterType)
        {
            if (filterType == null)
            {
                return data;
            }

            ItemDataDish[] filtered = Array.FindAll(data, item => item.Dish.Recipe.dishType == filterType);

            return filtered;
        }
    }
}
