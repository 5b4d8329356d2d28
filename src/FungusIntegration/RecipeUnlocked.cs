/*
 * Finds every recipe whose fragments are all unlocked but which is not yet available, and shows
 * one dialog per recipe in turn while the game is paused. It then grants the recipes through
 * PresentItemService. OnEnter collects the list and starts DoDialog as a coroutine. DoDialog calls
 * Continue only after the last dialog closes and the items are given.
 */
using Fungus;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/GameData",
                 "RecipeUnlocked",
                 "レシピのカケラが揃っているレシピを開放する")]
    public class RecipeUnlocked : Command
    {
        public override void OnEnter()
        {
            List<RecipeAndFragment> presentRecipes = new List<RecipeAndFragment>();
            List<Recipe> recipes = SingletonMonoBehaviour<RecipeRepository>.Instance.GetList();

            for (int i = 0; i < recipes.Count; i++)
            {
                Recipe recipe = recipes[i];

                RecipeCondition condition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);

                // Skips recipes that still lack fragments and recipes that are already available.
                if (condition.AllFragmentUnlocked == false || condition.Available == true)
                {
                    continue;
                }

                RecipeAndFragment presentReceipe = new RecipeAndFragment();
                presentReceipe.recipe = recipe;
                // Each entry carries fragmentNo 4, the same value PresentRecipe treats as all
                // fragments.
                presentReceipe.fragmentNo = 4;
                presentRecipes.Add(presentReceipe);
            }

            // With an empty list, the coroutine still pauses, resumes, calls Present and
            // continues, without showing any dialog.
            StartCoroutine(DoDialog(presentRecipes));
        }

        /// <summary>
        /// The dialog's enter callback is the signal DoDialog waits on before moving to the next
        /// recipe.
        /// </summary>
        private void CreateDialog(Recipe recipe, System.Action<int> callback)
        {
            DialogueElement dialog = new DialogueElement();
            dialog.MessageText = recipe.GetLocalizedName();
            dialog.Sprite = recipe.dishThumbnail;
            dialog.SetOnEnterCallback(callback);
            SingletonMonoBehaviour<DialogueManager>.Instance.CreateRestorationDialog(
                dialog,
                DialogueManager.Timing.NoWait);
        }


        private IEnumerator DoDialog(List<RecipeAndFragment> presentRecipes)
        {
            // ダイアログが開いている間はポーズする
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();

            bool isDialogClosed = false;
            // One callback is shared by every dialog, and it only sets the flag that the loop
            // below polls.
            System.Action<int> callback = (value) =>
            {
                isDialogClosed = true;
            };

            {
                for (int i = 0; i < presentRecipes.Count; ++i)
                {
                    Recipe recipe = presentRecipes[i].recipe;
                    CreateDialog(recipe, callback);
                    isDialogClosed = false;

                    // The loop yields one frame at a time until the callback sets the flag, so
                    // dialogs appear strictly one after another.
                    while (isDialogClosed == false)
                    {
                        yield return null;
                    }
                }
            }

            // Pause and Resume bracket all the dialogs, and items are given only after the game
            // resumes.
            SingletonMonoBehaviour<PauseManager>.Instance.Resume();

            // アイテムを付与する
            SingletonMonoBehaviour<PresentItemService>.Instance.Present(presentRecipes, null);

            Continue();
        }
    }
}
