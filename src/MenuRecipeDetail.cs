/*
 * Fills the recipe detail panel: name, dish icon, rank with ingredient bonus, serving temperature,
 * workmanship and total evaluation points, fixed ingredient icons and a stock warning. The recipe
 * list manager's current type decides what appears. Without a manager the recipe counts as a base
 * recipe, which shows the no-contents text instead of points. Several serialized references are
 * optional, and their setters return early when they are null. textReference is shared and gets a
 * new TextID before each lookup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuRecipeDetail : MonoBehaviour
    {
        [SerializeField]
        protected LocalizedTextReference textReference;

        [SerializeField]
        protected RecipeListManager recipeListManager;

        [SerializeField]
        protected EvaluationToPoint evaluationToPoint;

        [SerializeField]
        protected Text nameText;

        [SerializeField]
        protected Image image;

        [SerializeField]
        protected MenuRecipeRankSetter recipeRank;

        [SerializeField]
        protected Text cookTempertureText;

        [SerializeField]
        protected Text fixedFoodText;

        [SerializeField]
        protected Image[] fixedFoodIcons;

        [SerializeField]
        protected MenuPointSetter workmanship;

        [SerializeField]
        protected MenuPointSetter totalEvaluation;

        [SerializeField]
        protected GameObject slightlyIcon;

        [SerializeField]
        protected GameObject shortageIcon;

        [SerializeField]
        protected Sprite freeIcon;

        public void SetRecipeInfo(RecipeItemInfo info)
        {
            nameText.text = info.Name;
            image.sprite = info.DishIcon;

            // Refreshes only the rank and the warning icon. Because it is public, those two can
            // also be updated without redoing the rest of the panel.
            UpdateRecipeInfo(info);

            var temperture = (info.Recipe.dishTemperature).GetLocalizedName();
            var recipeType = RecipeListManager.RecipeType.BaseRecipe;
            if (recipeListManager != null)
            {
                recipeType = recipeListManager.CurrentRecipeType;
            }
            cookTempertureText.text = temperture;
            SetWorkmanShip(info, recipeType);
            SetTotalEvaluation(info, recipeType);
            SetFixedFoodIcons(info);
        }

        public void UpdateRecipeInfo(RecipeItemInfo info)
        {
            var foodStuffBonus = info.GetFoodStuffBonus();
            recipeRank.SetRecipeRank(info.Rank, 0, foodStuffBonus, false);

            SetWarningIcon(info);
        }

        protected void Evaluation(Evaluation evaluation, string noEvaluation)
        {
            var point = evaluationToPoint.Point(evaluation);
            // A point of 0 is shown as the no-contents text instead of a zero.
            if (point == 0)
            {
                totalEvaluation.SetUnvalueText(noEvaluation);
                return;
            }

            totalEvaluation.SetPoint(point);
        }

        void SetWorkmanShip(RecipeItemInfo info, RecipeListManager.RecipeType type)
        {
            if (workmanship == null)
            {
                return;
            }

            textReference.TextID = "RecipeList_NoContents";
            string noEvaluation = LocalizedTextRepository.Find(textReference);

            // Base recipes never show workmanship. Cafe recipes use the dish from the cafe menu,
            // but only when the recipe is on it, and other types use the last dish made. If there
            // is no dish, the no-contents text is shown.
            if (type == RecipeListManager.RecipeType.BaseRecipe)
            {
                workmanship.SetUnvalueText(noEvaluation);
                return;
            }

            Dish dish = null;
            if (type == RecipeListManager.RecipeType.CafeRecipe)
            {
                if (info.IsCafeMenuRecipe)
                {
                    dish = info.GetDishFromCafeMenu();
                }
            }
            else
            {
                dish = info.RecipeCondition.LastMadeDish;
            }

            if (dish == null)
            {
                workmanship.SetUnvalueText(noEvaluation);
                return;
            }

            // The dish's music action success rate is converted to a bonus by DishEvaluator and
            // truncated to an int.
            float evaluationRate = dish.MusicActionSuccessRate;
            var workmanShip = (int)SingletonMonoBehaviour<DishEvaluator>.Instance.CalculateMusicActionBonus(evaluationRate);
            workmanship.SetPoint(workmanShip);
        }

        void SetTotalEvaluation(RecipeItemInfo info, RecipeListManager.RecipeType type)
        {
            if (totalEvaluation == null)
            {
                return;
            }

            textReference.TextID = "RecipeList_NoContents";
            string noEvaluation = LocalizedTextRepository.Find(textReference);

            if (type == RecipeListManager.RecipeType.BaseRecipe)
            {
                totalEvaluation.SetUnvalueText(noEvaluation);
                return;
            }
            Evaluation(info.Evaluation, noEvaluation);
        }

        void SetFixedFoodIcons(RecipeItemInfo info)
        {
            int totalNeedNum         = info.RecipeCondition.NeedFoodstuffNum();
            textReference.TextID     = "RecipeList_NoContents";
            string noEvaluation      = LocalizedTextRepository.Find(textReference);
            // The text is shown only when no ingredients are needed, and then it holds the
            // no-contents text.
            fixedFoodText.enabled    = !(totalNeedNum != 0);
            if (totalNeedNum == 0) fixedFoodText.text = noEvaluation;
           
            // Every icon is hidden first, then the first totalNeedNum icons are filled from the
            // recipe slots, using freeIcon where a slot has no icon. For example, 2 needed with 4
            // icons shows 2 and hides 2. Needs beyond the array length are not shown.
            for (int i = 0; i < fixedFoodIcons.Length; i++)
            {
                fixedFoodIcons[i].enabled = false;
                if (i < totalNeedNum)
                {
                    Sprite iconSprite        = info.Recipe.slots[i].GetIcon();
                    if (iconSprite == null) iconSprite = freeIcon;
                    
                    fixedFoodIcons[i].enabled    = true;
                    fixedFoodIcons[i].sprite     = iconSprite;
                }
            }
        }

        /// <summary>
        /// Hides both icons first, then shows the shortage icon for Shortage and the slightly icon
        /// for any other level that is not Enough.
        /// </summary>
        protected void SetWarningIcon(Dish dish, GameObject shortageIcon, GameObject slightlyIcon) 
        {
            var stock = CookingService.IsFoodstuffsEnough(dish, false);
            shortageIcon.SetActive(false);
            slightlyIcon.SetActive(false);

            if (stock == CookingService.StockLevel.Enough) 
            {
                return;
            }

            if (stock == CookingService.StockLevel.Shortage) 
            {
                shortageIcon.SetActive(true);
            }
            else 
            {
                slightlyIcon.SetActive(true);
            }
        }

        /// <summary>
        /// Both icons are hidden before the manager and base-recipe checks, so no warning from a
        /// previous recipe remains when those checks return early.
        /// </summary>
        void SetWarningIcon(RecipeItemInfo info)
        {
            if (shortageIcon == null)
            {
                return;
            }

            if (slightlyIcon == null)
            {
                return;
            }

            shortageIcon.SetActive(false);
            slightlyIcon.SetActive(false);

            if (recipeListManager == null)
            {
                return;
            }

            if (recipeListManager.CurrentRecipeType == RecipeListManager.RecipeType.BaseRecipe)
            {
                return;
            }

            // Produces a trial dish from the recipe's required foods to check stock. The secret
            // ingredient becomes the hidden flavor, and the other foods fill the slot array in
            // order. The array has room for four non-secret foods.
            DishProducer.ProduceParam args = new DishProducer.ProduceParam();
            ProducedFoodstuff[] slotFoodstuffs = new ProducedFoodstuff[4];
            ProducedFoodstuff secretFoodstuff = null;

            RequiredFoodInfo[] foodInfo = info.RequiredFoods;
            int slotFoodsIndex = 0;
            foreach (RequiredFoodInfo food in foodInfo)
            {
                var replacement = food.Replacement;
                if (replacement == RecipeItemInfo.FoodReplacement.Secret)
                {
                    secretFoodstuff = food.Food;
                    continue;
                }

                slotFoodstuffs[slotFoodsIndex] = food.Food;
                slotFoodsIndex++;
            }

            args.usedFoodstuffs = slotFoodstuffs;
            args.usedHiddenFlavor = secretFoodstuff;
            args.recipe = info.Recipe;
            // The success rate is fixed at 1, and only the produced dish's ingredient stock is
            // checked afterwards.
            args.musicActionSuccessRate = 1;

            var dish = SingletonMonoBehaviour<DishProducer>.Instance.Produce(args);
            SetWarningIcon(dish, shortageIcon, slightlyIcon);
        }
    }
}
