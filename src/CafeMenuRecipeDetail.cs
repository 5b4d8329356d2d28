/*
 * Fills a recipe panel from a Dish: localized name, icon, rank with added value and foodstuff
 * bonus, serving temperature, workmanship points from the music-action success rate, the recipe
 * evaluation and shortage warning icons.
 */
using UnityEngine;
using YarnSpinnerForDND.Extentions;

namespace BRIMELIN
{
    public class CafeMenuRecipeDetail : MenuRecipeDetail
    {
        public void SetRecipeInfo(Dish dish)
        {
            Recipe recipe = dish.Recipe;
            //  名前
            nameText.text = dish.GetLocalizedName();

            image.sprite = recipe.dishIcon;
            int recipeRankNum = dish.Recipe.rank;
            int additionalValue = dish.AddedValue.addedValue;
            int foodStuffBonus = dish.FoodStuffBonus;
            recipeRank.SetRecipeRank(recipeRankNum, additionalValue, foodStuffBonus, false);
            cookTempertureText.text = recipe.dishTemperature.GetLocalizedName();

            // テンポの良さ・成功度を変換して実際に設定してみた作業のできに変換する
            float rate = dish.MusicActionSuccessRate;
            // The int cast truncates the bonus from DishEvaluator toward zero.
            int point = (int)SingletonMonoBehaviour<DishEvaluator>.Instance.CalculateMusicActionBonus(rate);
            workmanship.SetPoint(point);

            Evaluation evaluation = SingletonMonoBehaviour<RecipeEvaluator>.Instance.Evaluate(recipe);

            // This localized text is handed to Evaluation together with the RecipeEvaluator
            // result.
            textReference.TextID = "RecipeList_NoContents";
            string text = LocalizedTextRepository.Find(textReference);
            this.Evaluation(evaluation, text);

            SetWarningIcon(dish, shortageIcon, slightlyIcon);
        }
    }
}
