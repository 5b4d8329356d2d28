/*
 * Looks up the recipe's condition in RecipeConditionRepository, copies its Available flag into a
 * boolean variable, and continues.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/GameData",
                 "IsRecipeAvailable",
                 "レシピが開放済みか判定する。")]
    public class IsRecipeAvailable : Command
    {
        public Recipe recipe;
        public BooleanData result;

        public override void OnEnter()
        {
            RecipeCondition condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);

            result.Value = condition.Available;
            Continue();
        }

        public override string GetSummary()
        {
            if (recipe == null)
            {
                return "Error: recipeが設定されていません。";
            }

            if (result.booleanRef == null)
            {
                return "Error: result が設定されていません。";
            }

            // The summary names the bound variable by its key, after the recipe's import name and
            // a colon.
            return recipe.importName + ":" + result.booleanRef.key;
        }
    }
}
