/*
 * Writes the speaking NPC's current behavior name into a Fungus string variable, or an empty
 * string when the speaker has no Npc component. Both paths assign it, so the variable is
 * overwritten on every run.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SpeakerGetBehaviorName", "NPCのビヘイビア名取得")]
    public class SpeakerGetBehaviorName : Command
    {
        public StringData variable;

        public override void OnEnter()
        {
            GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();

            Npc npc = speaker != null ? speaker.GetComponent<Npc>() : null;
            if (npc == null)
            {
                variable.Value = string.Empty;
                Continue();
                return;
            }
            variable.Value = npc.CurrentBehaviorName;
            Continue();
        }

        public override string GetSummary()
        {
            // A null stringRef means no Fungus variable is linked, which the summary reports as an
            // error.
            if (variable.stringRef == null)
                return "Error: 変数の指定がありません。";

            return variable.GetDescription();
        }
    }
}
