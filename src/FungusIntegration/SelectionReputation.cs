/*
 * Asks CafeEvaluator for a block matching the cafe's current reputation at the main quest's
 * current task progress, and adds it only when a non-empty name comes back.
 */
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionReputation", "評判会話選択")]
    public class SelectionReputation : DailySelectionBase
    {
        public override void OnEnter()
        {
            float reputation = SingletonMonoBehaviour<CafeReputation>.Instance.Reputation;
            CafeEvaluator evaluator = SingletonMonoBehaviour<CafeEvaluator>.Instance;
            int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTaskProgress;
            string blockName = evaluator.GetReputationConversationBlock(reputation, progress);
            if (!string.IsNullOrEmpty(blockName))
            {
                AddSelect(blockName);
            }

            Continue();
        }
    }
}
