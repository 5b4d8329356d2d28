/*
 * Chooses between a good and a bad conversation block from the average evaluation of the most
 * recent orders in OrderHistory. It sums evaluatedPoint over the last orderCount entries, divides
 * by orderCount, and passes the truncated average to OrderEvaluator.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionOrderEvaluationAverage", "最近の平均評価")]
    public class SelectionOrderEvaluationAverage : DailySelectionBase
    {
        public string goodConversationBlock;
        public string badConversationBlock;

        public int orderCount = 10;

        public override void OnEnter()
        {
            // With fewer orders than orderCount nothing is added, and this check also keeps the
            // backward indexing below within range.
            if (SingletonMonoBehaviour<OrderHistory>.Instance.Count < orderCount)
            {
                Continue();
                return;
            }

            float evaluationPointSum = 0;
            OrderHistory repository = SingletonMonoBehaviour<OrderHistory>.Instance;

            for (int i = 0; i < orderCount; i++)
            {
                Order order = repository[repository.Count - 1 - i];
                evaluationPointSum += order.evaluatedPoint;
            }

            // For example, 10 orders totalling 725 points average 72.5, which the int cast below
            // truncates to 72.
            float averagePoint = evaluationPointSum / orderCount;

            Evaluation evaluation = SingletonMonoBehaviour<OrderEvaluator>.Instance.Evaluate((int)averagePoint);
            if (evaluation == null)
            {
                Continue();
                return;
            }

            if (evaluation.good)
            {
                AddSelect(goodConversationBlock);
            }
            else
            {
                AddSelect(badConversationBlock);
            }

            Continue();
        }
    }
}
