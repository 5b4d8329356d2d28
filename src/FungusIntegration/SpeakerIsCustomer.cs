/*
 * Sets a Fungus boolean variable to true only when the speaker has an Npc component whose
 * character's customer type is spawnable. Every other path writes false before continuing.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SpeakerIsCustomer", "話者の名前を取得")]
    public class SpeakerIsCustomer : Command
    {
        public BooleanData variable;

        public override void OnEnter()
        {
            GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();

            Npc npc = speaker != null ? speaker.GetComponent<Npc>() : null;
            if (npc == null)
            {
                variable.Value = false;
                Continue();
                return;
            }

            // Being an Npc is not enough; an Npc whose customer type is not spawnable is reported
            // as false.
            if (npc.character.customerType.spawnable)
            {
                variable.Value = true;
                Continue();
                return;
            }

            variable.Value = false;
            Continue();
        }

        public override string GetSummary()
        {
            if (variable.booleanRef == null)
                return "Error: 変数の指定がありません。";

            return variable.GetDescription();
        }
    }
}
