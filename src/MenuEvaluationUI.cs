/*
 * Shows a menu evaluation as either a numeric point display or a text comment. Each call activates
 * the panel and hides the other mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuEvaluationUI : MonoBehaviour
    {
        [SerializeField] private MenuPointSetter pointSetter = default;
        [SerializeField] private Text textEvaluation = default;

        public Text TextEvaluation => textEvaluation;

        public void SetPoint(int point)
        {
            gameObject.SetActive(true);

            textEvaluation.gameObject.SetActive(false);
            pointSetter.SetPoint(point);
        }

        public void SetTextEvaluation(string comment)
        {
            gameObject.SetActive(true);
            pointSetter.SetEnable(false);

            textEvaluation.gameObject.SetActive(true);
            textEvaluation.text = comment;
        }
    }
}
