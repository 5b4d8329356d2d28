/*
 * Highlights one category tab of a MenuTabIconSetter row from a food, category or dish filter.
 * Each public call first resets every icon to its non-selected colour. It then gives the tab
 * matching the filter its type icon and selected colour, moves the header text over it with a
 * localized name, and records it as currentIndex. Foods and second-level categories are shown
 * under their first-level category's tab, and no filter selects the 'all' tab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuTabIconFilter : MenuTabIconSetter
    {
        /// <summary>
        /// Serves both as the icon ID of the 'all' tab and as the text ID of its header.
        /// </summary>
        private static readonly string AllIconID = "FoodstuffCategoryFirst00";

        [SerializeField]
        private LocalizedTextReference textReference;

        public void SetDishTabIcon(DishType dishType)
        {
            this.InitAllIcons(false, false);
            this.SetDishType(dishType);
        }

        /// <summary>
        /// Filters are tried in the order food, first category, second category; only the first
        /// non-null one is used. isFixed picks fixedIcon as the base sprite for the other tabs, but
        /// the 'all' fallback always uses type icons.
        /// </summary>
        public void SetFoodTabIcon(
            Foodstuff filterFood,
            FoodstuffCategoryFirst filterCategoryFirst,
            FoodstuffCategorySecond filterCategorySecond,
            bool isFixed = true)
        {
            if (filterFood != null)
            {
                this.InitAllIcons(isFixed, false);
                this.SetFilterFood(filterFood);
            }
            else if (filterCategoryFirst != null)
            {
                this.InitAllIcons(isFixed, false);
                this.SetCategoryFirst(filterCategoryFirst);
            }
            else if (filterCategorySecond != null)
            {
                this.InitAllIcons(isFixed, false);
                this.SetCategorySecond(filterCategorySecond);
            }
            else
            {
                this.InitAllIcons(false, false);
                this.SetAllCategory();
            }
        }

        private void SetFilterFood(Foodstuff filterFood)
        {
            // A food is shown under its first-level category, so the tab and header come from
            // categoryFirst rather than from the food itself.
            FoodstuffCategoryFirst categoryFirst = filterFood.categoryFirst;
            string header = categoryFirst.GetLocalizedName();
            int index = this.GetCategoryIndex(categoryFirst.localizedName.TextID);
            MenuTabIconInfo[] info = this.iconsData.IconsInfo;
            MenuTabIconInfo icon = info[index];

            this.SetInfo(
                index,
                icon.typeIcon,
                icon.selected);
            this.SetHeaderText(index, header);

            this.currentIndex = index;
        }

        private void SetCategoryFirst(
            FoodstuffCategoryFirst filterCategoryFirst)
        {
            string header = filterCategoryFirst.GetLocalizedName();
            int index = this.GetCategoryIndex(
                filterCategoryFirst.localizedName.TextID);
            MenuTabIconInfo icon = this.iconsData.IconsInfo[index];

            this.SetInfo(
                index,
                icon.typeIcon,
                icon.selected);
            this.SetHeaderText(index, header);

            this.currentIndex = index;
        }

        private void SetCategorySecond(
            FoodstuffCategorySecond filterCategorySecond)
        {
            // As in SetFilterFood, the second-level category maps to its parent first-level tab
            // and header.
            FoodstuffCategoryFirst categoryFirst =
                filterCategorySecond.categoryFirst;
            int index = this.GetCategoryIndex(categoryFirst.localizedName.TextID);
            MenuTabIconInfo icon = this.iconsData.IconsInfo[index];
            string header = categoryFirst.GetLocalizedName();

            this.SetInfo(
                index,
                icon.typeIcon,
                icon.selected);
            this.SetHeaderText(index, header);

            this.currentIndex = index;
        }

        private void SetDishType(DishType type)
        {
            int index = 0;
            string header = string.Empty;
            // A null dish type means no filter and selects the 'all' tab with its localized
            // header, as SetAllCategory does.
            if (type == null)
            {
                index = this.GetCategoryIndex(MenuTabIconFilter.AllIconID);
                this.textReference.TextID = MenuTabIconFilter.AllIconID;
                header = LocalizedTextRepository.Find(this.textReference);
            }
            else
            {
                index = this.GetCategoryIndex(type.localizedName.TextID);
                header = type.GetLocalizedName();
            }

            MenuTabIconInfo icon = this.iconsData.IconsInfo[index];

            this.SetInfo(
                index,
                icon.typeIcon,
                icon.selected);
            this.SetHeaderText(index, header);

            this.currentIndex = index;
        }

        private void SetAllCategory()
        {
            int index = this.GetCategoryIndex(MenuTabIconFilter.AllIconID);
            this.textReference.TextID = MenuTabIconFilter.AllIconID;
            string header = LocalizedTextRepository.Find(this.textReference);
            MenuTabIconInfo icon = this.iconsData.IconsInfo[index];

            this.SetInfo(
                index,
                icon.typeIcon,
                icon.selected);
            this.SetHeaderText(index, header);

            this.currentIndex = index;
        }
    }
}
