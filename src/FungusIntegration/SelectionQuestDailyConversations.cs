/*
 * Gathers daily conversation blocks from every quest's current task. For each quest in
 * QuestRepository, its stored progress selects the current task. Each non-empty block name on that
 * task that exists in the active Conversation is passed to AddSelect, so several quests can each
 * add several blocks.
 */
using System.Collections.Generic;
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionQuestDailyConversations", "クエストデータ側にある会話ブロックを追加")]
    public class SelectionQuestDailyConversations : DailySelectionBase
    {
        public override void OnEnter()
        {
            Conversation conv = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetConversation();
            List<Quest> quests = SingletonMonoBehaviour<QuestRepository>.Instance.GetList();
            foreach (Quest quest in quests)
            {
                QuestCondition cond = SingletonMonoBehaviour<QuestConditionRepository>.Instance.Find(quest);
                // The task depends on the progress saved in QuestConditionRepository, so the
                // blocks offered change as a quest advances.
                QuestTask task = quest.GetCurrentTask(cond.progress);
                if (task.dailyConversationBlocks == null)
                    continue;

                foreach (string blockName in task.dailyConversationBlocks)
                {
                    if (string.IsNullOrEmpty(blockName))
                        continue;
                    if (!conv.ExistFlowBlock(blockName))
                        continue;

                    AddSelect(blockName);
                }
            }
            Continue();
        }
    }
}
