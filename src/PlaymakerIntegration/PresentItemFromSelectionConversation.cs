/*
 * PlayMaker action that gives the recipes and foodstuff of the current daily conversation block
 * through PresentItemService and then finishes. It gives nothing when there is no block, or when
 * the block offers a dish-recipe trade whose result is not Yes.
 */
using UnityEngine;
using HutongGames.PlayMaker;


namespace BRIMELIN.PlaymakerIntegration
{
    [ActionCategory("BRIMELIN")]
    public class PresentItemFromSelectionConversation : FsmStateAction
	{
		public override void Reset()
		{
		}

		public override void OnEnter()
		{
        }

		public override void OnUpdate()
		{
            var conversationBlock = ConversationSequencer.Instance.GetDailyConversationBlock();
            if(conversationBlock == null)
            {
                Finish();
                return;
            }
            if(conversationBlock.tradeDishRecipe != null && ConvesationTrade.result != ConvesationTrade.TradeResult.Yes){
                Finish();
                return;
            }
            PresentItemService.Instance.Present(conversationBlock.presentRecieps,conversationBlock.presentFoodstuff);
            Finish();
		}
	}
}
