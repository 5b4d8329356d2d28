/*
 * Offers at most one foodstuff-present conversation for the speaking character.
 * existPresentFoodstuff is cleared first so it reads false whenever no offer is added.
 * PresentFoodstuffs are scanned in order. The first entry that meets its requirement, has an
 * existing block and, if it names a trade recipe, has a matching dish goes on to a cooldown check.
 * That check either stops the scan, or records the present time, adds the block with reward and
 * trade recipe, and fills ConversationParameter.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionPresentFoodstuff", "食材入手/食材と料理交換の会話を選択に追加")]
    public class SelectionPresentFoodstuff : DailySelectionBase
    {
        public BooleanData existPresentFoodstuff;

        /// <summary>
        /// 食材入手情報
        /// </summary>
        public override void OnEnter()
        {
            GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();
            existPresentFoodstuff.Value = false;

            Character character = speaker != null ? SingletonMonoBehaviour<CharacterRollDefiner>.Instance.GetCharacterFromNpc(speaker) : null;
            if (character == null)
            {
                Continue();
                return;
            }

            foreach (BRIMELIN.PresentFoodstuff foodStuff in character.PresentFoodstuffs)
            {
                if (!PresentRequirementEvaluator.MeetRequirement(foodStuff.requirement))
                    continue;
                if (!ExistBlock(foodStuff.conversationBlockName))
                    continue;

                if (foodStuff.requirement.tradeDishRecipe != null)
                {
                    ItemDataDish itemDataDish = SingletonMonoBehaviour<PresentItemService>.Instance.FindMostLowRankDish(foodStuff.requirement.tradeDishRecipe);
                    if (itemDataDish == null)
                        continue;
                }

                int today = SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Days;
                CharacterCondition cond = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(character);

                // A zero tick count means no present has been recorded for this character yet, so
                // the cooldown is skipped.
                if (cond.LastFoodstuffPresentTime.Ticks > 0)
                {
                    // With the last present on day 4 and days set to 3, today must be day 7 or
                    // later. This breaks instead of continuing, so an entry still in cooldown also
                    // blocks every later entry for this conversation.
                    if (today < cond.LastFoodstuffPresentTime.Days + foodStuff.days)
                        break;
                }
                // The time is stamped when the block is chosen, before the conversation itself
                // plays.
                cond.LastFoodstuffPresentTime = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
                AddSelect(foodStuff.conversationBlockName, foodStuff.reward, foodStuff.requirement.tradeDishRecipe);
                existPresentFoodstuff.Value = true;

                SingletonMonoBehaviour<ConversationParameter>.Instance.dishNameRecipe = foodStuff.requirement.tradeDishRecipe;
                SingletonMonoBehaviour<ConversationParameter>.Instance.foodstuff = foodStuff.reward.ProducedFoodstuff;
                break;
            }

            Continue();
        }
    }
}
