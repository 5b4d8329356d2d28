/*
 * PlayMaker action that, on entry, asks QuestExecuter for the scene list that matches the current
 * conversation speaker. It stores that list in result and finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;


namespace BRIMELIN.PlaymakerIntegration
{
    [ActionCategory("BRIMELIN")]
    [Tooltip("")]
    public class QuestExecuterOnDailyConversation : FsmStateAction
	{
		[RequiredField]
        [ObjectType(typeof(SceneList))]
		public FsmObject result;

		public override void Reset()
		{
		}

		public override void OnEnter()
		{
            var actor = ConversationSequencer.Instance.GetSpeakerObject();
            var sceneList = QuestExecuter.Instance.OnDailyConversation(actor);

            result.Value = sceneList;
            Finish();
        }

		public override void OnUpdate()
		{
		}
	}
}
