/*
 * Lets the speaking NPC's current state add conversation blocks. It finds the Npc component on the
 * speaker and asks it for its NpcState. Each non-null entry in that state's conversations then
 * receives the NPC and this command's selector through OnSelectBlocks. A missing speaker, Npc,
 * state or list continues without adding anything.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionNpcState", "NPCのステータス依存メッセージ")]
    public class SelectionNpcState : DailySelectionBase
    {
        public override void OnEnter()
        {
            GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();

            Npc npc = speaker != null ? speaker.GetComponent<Npc>() : null;
            if (npc == null)
            {
                Continue();
                return;
            }

            NpcState state = npc.GetState();
            if (state == null)
            {
                Continue();
                return;
            }

            if (state.conversations == null)
            {
                Continue();
                return;
            }

            foreach (NpcConversationBase conv in state.conversations)
            {
                if (conv == null)
                    continue;
                // Every non-null entry gets its call; no entry stops the loop early.
                conv.OnSelectBlocks(npc, this.selector);
            }

            Continue();
        }
    }
}
