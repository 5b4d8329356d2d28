/*
 * Hands rewards to the player and reports them: recipe pieces or whole recipes, foodstuff added to
 * the inventory, and dishes removed from the inventory as deliveries. Each handout writes a line
 * and an icon to the ActionLogWindow. The line is built by filling one of the four localized
 * templates with string.Format. Present plays a single pickup sound when recipes, foodstuff or
 * both were given. FindMostLowRankDish searches the inventory dishes of one recipe for the one
 * with the smallest rank.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class PresentItemService : SingletonMonoBehaviour<PresentItemService>
    {
        public LocalizedTextReference recipeFragmentText;
        public LocalizedTextReference recipeText;
        public LocalizedTextReference deliverDishText;
        public LocalizedTextReference foodstuffText;

        public void Present(List<RecipeAndFragment> presentRecipes, ItemDataFoodstuff foodstuff)
        {
            // Both results are stored first, so short-circuiting in the condition below cannot
            // skip the foodstuff handout.
            var newRecipe = PresentRecipes(presentRecipes);
            var newFoodstuff = PresentFoodstuff(foodstuff);

            if ( newRecipe || newFoodstuff )
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldGet);
            }
        }

        /// <summary>
        /// Fills the template's {0} with the recipe's localized name, removes this exact dish
        /// instance from the inventory and plays the pickup sound.
        /// </summary>
        public void DeliverDish(ItemDataDish itemDish)
        {
            if (itemDish == null) return;

            var dishText = LocalizedTextRepository.Find(deliverDishText);
            var text = string.Format(dishText, itemDish.Dish.Recipe.GetLocalizedName());
            var icon = itemDish.Dish.Recipe.dishIcon;

            SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(text, icon);

            SingletonMonoBehaviour<ItemInventory>.Instance.RemoveDish(itemDish);

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldGet);
        }

        /// <summary>
        /// Returns true for any non-empty list, even if the recipes were already unlocked.
        /// </summary>
        private bool PresentRecipes(List<RecipeAndFragment> presentRecipes)
        {
            if (presentRecipes == null) return false;
            if (presentRecipes.Count == 0) return false;

            foreach (var pr in presentRecipes)
            {
                var recipe = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(pr.recipe);

                // Fragment number 4 grants the whole recipe, unlocking every fragment and making
                // it available; any other number unlocks only that piece.
                if (pr.fragmentNo == 4)
                {
                    recipe.UnlockAllFragment();
                    recipe.SetAvailable(true);

                    var recipeStr = LocalizedTextRepository.Find(recipeText);
                    var text = string.Format(recipeStr, pr.recipe.GetLocalizedName());
                    var icon = pr.recipe.dishIcon;
                    SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(text, icon);
                }
                else
                {
                    recipe.SetFragment(pr.fragmentNo, true);

                    var textTemplate = LocalizedTextRepository.Find(recipeFragmentText);
                    var recipeName = SingletonMonoBehaviour<RecipeRepository>.Instance
                        .GetUnidentifiedNameText(pr.recipe);
                    // Pieces are shown counting from one, so fragmentNo 0 is logged as piece 1;
                    // the template gets the unidentified name as {0} and the piece as {1}.
                    var pieceNo = (pr.fragmentNo + 1).ToString();
                    var text = string.Format(textTemplate, recipeName, pieceNo);

                    var spriteTable = SingletonMonoBehaviour<ActionLogWindow>.Instance.ActionLogSprite;
                    var icon = spriteTable.GetPieceIcon(pr.fragmentNo);

                    SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(text, icon);
                }

                // Shows the notification once all fragments are unlocked while the recipe is still
                // unavailable.
                if (!recipe.Available && recipe.AllFragmentUnlocked)
                {
                    SingletonMonoBehaviour<MenuCommonDialog>.Instance.NotificationRecipeFragmentFilled();
                }
            }

            return true;
        }

        /// <summary>
        /// Null foodstuff or a count of 0 hands out nothing and returns false.
        /// </summary>
        private bool PresentFoodstuff(ItemDataFoodstuff foodstuff)
        {
            if (foodstuff == null) return false;
            if (foodstuff.Count == 0) return false;

            SingletonMonoBehaviour<ItemInventory>.instance.AddFoodstuff(foodstuff, true);

            var textTemplate = LocalizedTextRepository.Find(foodstuffText);
            var text = string.Format(textTemplate, foodstuff.ProducedFoodstuff.GetLocalizedName());
            var icon = foodstuff.ProducedFoodstuff.Foodstuff.icon;
            SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(text, icon);

            // In the cafe, the stock is also stored at once through StockFoodManager, using the
            // NoWait timing.
            if (SceneSequencer.IsInCafe())
            {
                SingletonMonoBehaviour<StockFoodManager>.Instance.Store(DialogueManager.Timing.NoWait, null);
            }

            return true;
        }

        /// <summary>
        /// Strict less-than keeps the first dish among equal ranks, so ranks 3, 1, 1 return the
        /// first rank-1 dish. The result is null for a null recipe or when no dish matches.
        /// </summary>
        public ItemDataDish FindMostLowRankDish(Recipe recipe)
        {
            if (recipe == null) return null;

            ItemDataDish mostLowRankDish = null;
            int topRank = int.MaxValue;

            var dishList = SingletonMonoBehaviour<ItemInventory>.Instance.DishList;

            foreach ( ItemDataDish itemDataDish in dishList )
            {
                if (itemDataDish.Dish.Recipe == recipe && itemDataDish.Dish.Rank < topRank)
                {
                    mostLowRankDish = itemDataDish;
                    topRank = itemDataDish.Dish.Rank;
                }
            }

            return mostLowRankDish;
        }
    }
}
