/*
 * Shows a dish's overall recipe evaluation as points, or a localized text when RecipeEvaluator
 * returns no evaluation; a null dish hides this object.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class CafeMenuTotalEvaluation : MenuEvaluationUI
    {
        [SerializeField]
        private LocalizedTextReference textReference;

        [SerializeField]
        private EvaluationToPoint evaluationToPoint;

        public void SetEvaluation(Dish dish)
        {
            if (dish == null)
            {
                gameObject.SetActive(false);
                return;
            }

            Evaluation evaluation = SingletonMonoBehaviour<RecipeEvaluator>.Instance.Evaluate(dish.Recipe);

            // 自信作ならポイントを設定
            bool isConfident = evaluation != null ? true : false;
            // A null result from Evaluate takes the text branch instead of points.
            if (isConfident)
            {
                int point = evaluationToPoint.Point(evaluation);
                SetPoint(point);
            }
            else
            {
                textReference.TextID = "CafeMenu_Header07";
                string text = LocalizedTextRepository.Find(textReference);
                SetTextEvaluation(text);
            }
        }
    }
}
