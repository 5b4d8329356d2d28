/*
 * Shows one order's evaluation as a point value, converted by the EvaluationToPoint component and
 * passed to the base SetPoint.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class CafeMenuPersonalEvaluation : MenuEvaluationUI
    {
        [SerializeField]
        private EvaluationToPoint evaluationToPoint;

        public void SetEvaluation(Order order)
        {
            Evaluation evaluation = order.evaluation;
            int point = evaluationToPoint.Point(evaluation);
            SetPoint(point);
        }
    }
}
