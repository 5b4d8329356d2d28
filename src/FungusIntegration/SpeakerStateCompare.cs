/*
 * Sets a Fungus boolean variable to whether the speaking NPC's current state equals the configured
 * NpcState. A speaker without an Npc gives false.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SpeakerStateCompare", "話者のステータス比較")]
    public class SpeakerStateCompare : Command
    {
        public NpcState npcState;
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

            // If npcState is left unset and GetState returns null, the two compare equal and the
            // variable becomes true.
            if (npc.GetState() != npcState)
            {
                variable.Value = false;
                Continue();
                return;
            }

            variable.Value = true;
            Continue();
        }

        public override string GetSummary()
        {
            if (npcState == null)
                return "Error: NpcStateの指定がありません。";

            if (variable.booleanRef == null)
                return "Error: 変数の指定がありません。";

            // Combines the state's name and the variable's description, after the errors for a
            // missing state or variable.
            return npcState.name + ":" + variable.GetDescription();
        }
    }
}
