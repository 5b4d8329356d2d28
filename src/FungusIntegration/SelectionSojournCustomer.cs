/*
 * For a speaking NPC, asks SojournCustomerSpawner for its character's sojourn state. It adds
 * troubleProgress when the state is Prgress and troubleAfter when it is After. GetSummary joins
 * the two configurable block names with a colon.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionSojournCustomer", "逗留客用")]
    public class SelectionSojournCustomer : DailySelectionBase
    {
        public string troubleProgress = "TroubleProgress";
        public string troubleAfter = "TroubleAfter";

        public override void OnEnter()
        {
            GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();
            if (speaker == null)
            {
                Continue();
                return;
            }
            Npc npc = speaker.GetComponent<Npc>();
            if (npc == null)
            {
                Continue();
                return;
            }

            // There is no default branch, so any other state adds nothing and falls through to
            // Continue.
            switch (SingletonMonoBehaviour<SojournCustomerSpawner>.Instance.EvaluateSojournState(npc.character))
            {
                case SojournCustomerSpawner.SojournState.Prgress:
                    AddSelect(troubleProgress);
                    break;
                case SojournCustomerSpawner.SojournState.After:
                    AddSelect(troubleAfter);
                    break;
            }

            Continue();
        }

        public override string GetSummary()
        {
            return troubleProgress + ":" + troubleAfter;
        }
    }
}
