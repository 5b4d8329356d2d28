/*
 * PlayMaker action that, on its first update, starts the trigger's conversation through
 * ConversationSequencer, with the trigger's object as the speaker, and then finishes.
 * conversationTrigger must hold a ConversationTrigger.
 */
using UnityEngine;

using HutongGames.PlayMaker;


namespace BRIMELIN.PlaymakerIntegration
{
    [ActionCategory("BRIMELIN")]
    [Tooltip("会話イベント開始")]
    public class StartConversation : FsmStateAction
	{
        [RequiredField]
        [ObjectType(typeof(BRIMELIN.ConversationTrigger))]
        public FsmObject conversationTrigger;

        public override void Reset()
		{
		}

		public override void OnEnter()
		{
		}

		public override void OnUpdate()
		{
            var trigger = conversationTrigger.Value as ConversationTrigger;

            BRIMELIN.ConversationSequencer.Instance.StartConversation(trigger.conversation, trigger.gameObject, false);


            Finish();
		}
	}
}
