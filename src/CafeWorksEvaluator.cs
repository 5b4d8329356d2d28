/*
 * Grades the day's work for the player and the staff. It refreshes today's work counts and reads
 * the unevaluated orders. Each count is turned into a percentage of the relevant order total, and
 * that percentage is mapped to a score band. The three staff scores are summed into a staff-total
 * band, then added to the three player scores to pick the overall band stored in EvaluationTotal,
 * which CafeEvaluator turns into its reputation bonus. The staff counters are reset at the end, so
 * a second call on the same day grades the staff from zero.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 仕事評価器
    /// </summary>
    public class CafeWorksEvaluator : SingletonMonoBehaviour<CafeWorksEvaluator>
    {
        [SerializeField]
        private CafeWorksPlayerEvaluationList playerEvaluations = null;

        [SerializeField]
        private CafeWorksStaffEvaluationList staffEvaluations = null;

        [SerializeField]
        private CafeWorksStaffTotalEvaluationList staffTotalEvaluations = null;

        [SerializeField]
        private CafeWorksTotalEvaluationList totalEvaluations = null;

        private CafeWorksEvaluation evaluationPlayerOrder = null;
        private CafeWorksEvaluation evaluationPlayerServe = null;
        private CafeWorksEvaluation evaluationPlayerClean = null;
        private CafeWorksEvaluation evaluationStaffWorks = null;
        private CafeWorksEvaluation evaluationTotal = null;

        private int evaluationStaffWorksScore = 0;

        public int EvaluationStaffWorksScore
        {
            get
            {
                return evaluationStaffWorksScore;
            }
        }

        public CafeWorksEvaluation EvaluationTotal {
            get {
                return evaluationTotal;
            }
        }

        public void UpdateCafeWorksEvaluation()
        {
            CafeWorksRepository.Instance.UpdateTodaysWorkCount();
            var orders = OrderHistory.Instance.FindUnevaluateOrders();

            var playerOrderCount = CafeWorksRepository.Instance.TodaysOrderCount;
            var playerServeCount = CafeWorksRepository.Instance.TodaysServeCount;
            var playerCleanCount = CafeWorksRepository.Instance.TodaysCleanCount;
            evaluationPlayerOrder = GetPlayerEvaluation(orders.Count, playerOrderCount);
            evaluationPlayerServe = GetPlayerEvaluation(orders.Count, playerServeCount);
            evaluationPlayerClean = GetPlayerEvaluation(orders.Count, playerCleanCount);

            var staffOrderCount = CafeWorksStatus.Instance.StaffOrderCount;
            // The staff are measured only against orders the player did not take: with 10 orders
            // and 4 taken by the player, 3 staff orders give 50%.
            var staffOrderEvalate = GetStaffEvaluation(orders.Count - playerOrderCount, staffOrderCount);
            var staffCookCount = CafeWorksStatus.Instance.StaffCookCount;
            // Cooking has no player counterpart, so the staff are measured against every order.
            var staffCookEvalate = GetStaffEvaluation(orders.Count, staffCookCount);
            var staffServeCount = CafeWorksStatus.Instance.StaffServeCount;
            var staffServeEvalate = GetStaffEvaluation(orders.Count - playerServeCount, staffServeCount);

            evaluationStaffWorksScore = staffOrderEvalate.score + staffCookEvalate.score + staffServeEvalate.score;
            // The staff total band is picked by the summed score, not the percentage.
            evaluationStaffWorks = staffTotalEvaluations.Find(evaluationStaffWorksScore);

            var playerScore = evaluationPlayerOrder.score + evaluationPlayerServe.score + evaluationPlayerClean.score;
            var evalutionScore = playerScore + evaluationStaffWorks.score;
            evaluationTotal = totalEvaluations.Find(evalutionScore);

            CafeWorksStatus.Instance.InitCount();
        }

        int GetEvaluationRatio(int orderCount, int sucess)
        {
            int ratio = 0;

            // An order count of zero or below gives 0%, which avoids dividing by zero.
            if (orderCount > 0)
            {
                ratio = Mathf.RoundToInt((float)sucess / orderCount * 100);
                // 7 of 10 gives 70, and 12 of 10 rounds to 120 and is clamped to 100.
                ratio = Mathf.Clamp(ratio, 0, 100);
            }

            return ratio;
        }

        CafeWorksEvaluation GetPlayerEvaluation(int orderCount, int success)
        {
            var ratio = GetEvaluationRatio(orderCount, success);
            return playerEvaluations.Find(ratio);
        }

        CafeWorksEvaluation GetStaffEvaluation(int orderCount, int success)
        {
            var ratio = GetEvaluationRatio(orderCount, success);
            return staffEvaluations.Find(ratio);
        }
    }
}
