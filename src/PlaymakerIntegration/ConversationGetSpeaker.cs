/*
 * PlayMaker action that, on its first update, stores the current ConversationSequencer speaker
 * object in result and finishes. Entering the state does nothing.
 */
using UnityEngine;
using HutongGames.PlayMaker;


namespace BRIMELIN.PlaymakerIntegration
{
    [ActionCategory("BRIMELIN")]
    [Tooltip("話者オブジェクト取得")]
    public class ConversationGetSpeaker : FsmStateAction
	{
        [RequiredField]
        [ObjectType(typeof(BRIMELIN.ConversationTrigger))]
        public FsmGameObject result;

		public override void Reset()
		{
		}

		public override void OnEnter()
		{
        }

		public override void OnUpdate()
		{
            result.Value = ConversationSequencer.Instance.GetSpeakerObject();
            Finish();
		}
	}
}
