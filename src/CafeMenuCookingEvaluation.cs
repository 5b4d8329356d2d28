/*
 * Shows a dish's score from its music action success rate, using DishEvaluator's bonus truncated
 * to int, and hides itself when the dish is null.
 */
using UnityEngine;
namespace BRIMELIN
{

    public class CafeMenuCookingEvaluation : MenuEvaluationUI
    {
        public void SetEvaluation(Dish dish)
        {
            if (dish == null)
            {
                gameObject.SetActive(false);
                return;
            }

            float rate = dish.MusicActionSuccessRate;
            int point = (int)SingletonMonoBehaviour<DishEvaluator>.Instance.CalculateMusicActionBonus(rate);
            SetPoint(point);
        }
    }
}
