/*
 * Unlocks recipe fragments in the recipe's RecipeCondition: fragmentNo 0 to 3 unlocks one
 * fragment, and 4 unlocks all of them. When isAvailable is set, the recipe also becomes available,
 * but after a single fragment this happens only once every fragment is unlocked.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/GameData",
                 "PresentRecipe",
                 "レシピを受け取る fragmentNo(0-3) 4指定で全部")]
    public class PresentRecipe : Command
    {
        public Recipe recipe;
        public IntegerData fragmentNo;
        public BooleanData isAvailable;

        public override void OnEnter()
        {
            RecipeCondition condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);
            if(fragmentNo.Value == 4)
            {
                Debug.Log("レシピ名=" + recipe.importName + " 全部");
                condition.UnlockAllFragment();

                if(isAvailable.Value)
                {
                    condition.SetAvailable(true);
                }
            }
            else if(fragmentNo.Value >= 0 && fragmentNo.Value <= 3)
            {
                // The log counts from 1, so fragmentNo 2 is reported as the third. Values outside
                // 0 to 4 change nothing and the command just continues.
                Debug.Log("レシピ名=" + recipe.importName + " " + (fragmentNo.Value + 1) + "枚目");
                condition.SetFragment(fragmentNo.Value, true);

                // 全部揃っていればAvailableする
                if (isAvailable.Value && condition.AllFragmentUnlocked)
                {
                    condition.SetAvailable(true);
                }
            }

            Continue();
        }

        public override string GetSummary()
        {
            if (recipe == null)
            {
                return "Error: recipeが設定されていません。";
            }

            return recipe.importName + " " + fragmentNo.Value;
        }
    }
}
