/*
 * Adds blocks by the progress of one configured quest's current task. Each range is half-open,
 * with overProgress inclusive and underProgress exclusive. Every range containing the progress
 * adds its block, so overlapping ranges add more than one block. GetSummary flags a missing quest
 * or an inverted range in the editor.
 */
using System.Collections.Generic;
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionQuestProgress",
        "クエスト進行度に合わせたメッセージを選択\n" +
        "  overProgress <= (現在のタスクの進行度) < underProgress")]
    public class SelectionQuestProgress : DailySelectionBase
    {
        [System.Serializable]
        public struct QuestProgressRange
        {
            public string blockName;
            public int overProgress;
            public int underProgress;
        }

        public Quest quest;
        public List<QuestProgressRange> blocks = new List<QuestProgressRange>();

        public override void OnEnter()
        {
            int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.GetCurrentTaskProgress(quest);
            foreach (QuestProgressRange range in blocks)
            {
                // With ranges 0–3 and 3–5, progress 3 matches only the second; a range whose two
                // bounds are equal never matches.
                if (range.overProgress <= progress && progress < range.underProgress)
                {
                    AddSelect(range.blockName);
                }
            }

            Continue();
        }

        public override string GetSummary()
        {
            if (quest == null)
                return "Error: Questの指定がありません。";

            foreach (QuestProgressRange range in blocks)
            {
                if (range.overProgress > range.underProgress)
                {
                    return string.Format("Error: overProgress > underProgress. BlockName {0} " +
                        "over {1} under {2}", range.blockName, range.overProgress, range.underProgress);
                }
            }

            // With two ranges set this shows the quest's name followed by ":Count 2".
            return quest.name + ":Count " + blocks.Count;
        }
    }
}
