/*
 * Adds a block that CafeEvaluator chooses from two values: the satisfaction that
 * CharacterConditionRepository holds for the speaking NPC's character, and the main quest's
 * current task progress. Without an Npc on the speaker, or when the evaluator returns a null or
 * empty name, nothing is added.
 */
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionSatisfactionn", "満足度会話選択")]
    public class SelectionSatisfaction : DailySelectionBase
    {
        public override void OnEnter()
        {
            UnityEngine.GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();

            Npc npc = speaker != null ? speaker.GetComponent<Npc>() : null;
            if (npc == null)
            {
                Continue();
                return;
            }

            CharacterCondition condition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(npc.character);
            CafeEvaluator evaluator = SingletonMonoBehaviour<CafeEvaluator>.Instance;
            int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTaskProgress;
            string blockName = evaluator.GetSatisfactionConversationBlock(condition.Satisfaction, progress);
            if (!string.IsNullOrEmpty(blockName))
            {
                AddSelect(blockName);
            }

            Continue();
        }
    }
}
