/*
 * Offers at most one recipe-present conversation for the speaking character. Entries of
 * PresentRecipes are checked in order. The first whose rewards pass RecipeConditionRepository's
 * ExistLockFlagment check, whose requirement is met and whose block exists is passed to AddSelect
 * with its rewards and trade recipe. Its data goes into ConversationParameter and the scan stops.
 * existPresentRecipe is reset first, so it stays false when nothing is chosen.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionPresentRecipe", "レシピ/レシピの欠片取得を候補に追加")]
    public class SelectionPresentRecipe : DailySelectionBase
    {
        /// <summary>
        /// レシピ情報を返却
        /// </summary>
        public BooleanData existPresentRecipe;

        public override void OnEnter()
        {
            GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();
            existPresentRecipe.Value = false;

            Character character = speaker != null ? SingletonMonoBehaviour<CharacterRollDefiner>.Instance.GetCharacterFromNpc(speaker) : null;
            if (character == null)
            {
                Continue();
                return;
            }

            var recipes = character.PresentRecipes;
            foreach (BRIMELIN.PresentRecipe target in recipes)
            {
                if (!SingletonMonoBehaviour<RecipeConditionRepository>.Instance.ExistLockFlagment(target.rewards))
                    continue;

                if (!PresentRequirementEvaluator.MeetRequirement(target.requirement))
                    continue;
                if (!ExistBlock(target.conversationBlockName))
                    continue;

                AddSelect(target.conversationBlockName, target.rewards, target.requirement.tradeDishRecipe);
                existPresentRecipe.Value = true;

                SingletonMonoBehaviour<ConversationParameter>.Instance.dishNameRecipe = target.requirement.tradeDishRecipe;
                // Only the first reward's recipe is exposed to the dialogue, so a chosen entry's
                // rewards must not be empty.
                SingletonMonoBehaviour<ConversationParameter>.Instance.recipe = target.rewards[0].recipe;
                break;
            }

            Continue();
        }
    }
}
