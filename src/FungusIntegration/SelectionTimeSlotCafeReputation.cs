/*
 * Inside one configured time slot, chooses a good or a bad block by whether CafeEvaluator rates
 * the cafe's reputation at or above standard for the main quest's current task progress. Outside
 * the slot it adds nothing. GetSummary reports a missing slot or an empty block name as an error,
 * checked in that order.
 */
using Fungus;
using UnityEngine.Assertions;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionTimeSlotCafeReputation", "時間帯と評判メッセージ")]
    public class SelectionTimeSlotCafeReputation : DailySelectionBase
    {
        /// <summary>
        /// 時間帯
        /// </summary>
        public TimeSlot timeSlot;

        /// <summary>
        /// 良いメッセージ(標準評判以上)
        /// </summary>
        public string goodConversation;

        /// <summary>
        /// 悪いメッセージ(標準評判未満)
        /// </summary>
        public string badConversation;

        public override void OnEnter()
        {
            if (timeSlot.Within(SingletonMonoBehaviour<GameTimer>.Instance.GameTime) == false)
            {
                Continue();
                return;
            }

            float reputation = SingletonMonoBehaviour<CafeReputation>.Instance.Reputation;
            CafeEvaluator evaluator = SingletonMonoBehaviour<CafeEvaluator>.Instance;
            int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTaskProgress;
            // Once the time check passes, one of the two blocks is always added; there is no
            // neutral outcome.
            if (evaluator.IsStandardReputationOver(reputation, progress))
            {
                AddSelect(goodConversation);
            }
            else
            {
                AddSelect(badConversation);
            }
            Continue();
        }

        public override string GetSummary()
        {
            if (timeSlot == null)
                return "Error: 変数の指定がありません。";

            if (string.IsNullOrEmpty(goodConversation))
                return "Error: goodConversation の指定が空です";

            if (string.IsNullOrEmpty(badConversation))
                return "Error: badConversation の指定が空です";

            // Reads as the slot's importName, then the good and bad block names, separated by
            // colons.
            return timeSlot.importName + ":" + goodConversation + ":" + badConversation;
        }
    }
}
