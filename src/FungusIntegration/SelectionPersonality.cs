/*
 * Adds a personality-based block for the speaking NPC. The block name comes from the NPC's
 * character personality. If the current Conversation has no flow block by that name,
 * defaultBlockName is used instead. With no Npc or an empty name, nothing is added.
 */
using System;
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionPersonality", "性格に対するメッセージ")]
    public class SelectionPersonality : DailySelectionBase
    {
        public string defaultBlockName = "PersonalityB00";

        public override void OnEnter()
        {
            GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();

            Npc npc = speaker != null ? speaker.GetComponent<Npc>() : null;
            if (npc == null)
            {
                Continue();
                return;
            }

            if (String.IsNullOrEmpty(npc.character.personality.conversationBlockName))
            {
                Continue();
                return;
            }

            Conversation dialog = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetConversation();
            // This lookup only decides between the personality's block and the default; the
            // default's own existence is not looked up.
            Block block = dialog.FindFlowBlock(npc.character.personality.conversationBlockName);
            if (block != null)
            {
                AddSelect(npc.character.personality.conversationBlockName);
            }
            else
            {
                AddSelect(defaultBlockName);
            }
            Continue();
        }

        public override string GetSummary()
        {
            // With the default field this reads "default:PersonalityB00".
            return string.Format("default:{0}", defaultBlockName);
        }
    }
}
