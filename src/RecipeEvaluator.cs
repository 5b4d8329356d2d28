/*
 * Turns order history into an evaluation grade for a recipe. Evaluate averages evaluatedPoint over
 * every order of the recipe. FindEvaluateMessage does the same over one character's orders of the
 * recipe and wraps the grade name with a "#" prefix as a text key. When there are no orders, both
 * use OrderEvaluator's EvaluationNone.
 */
using System.Collections.Generic;
using System.Linq;

namespace BRIMELIN {
  // レシピ評価モデル　呼び出し側から見えるシングルトン
  public class RecipeEvaluator : SingletonMonoBehaviour<RecipeEvaluator> {
    public Evaluation Evaluate(Recipe recipe)
    {
      List<Order> orderList = SingletonMonoBehaviour<OrderHistory>.Instance.FindOrdersFromRecipe(recipe);
      if (orderList.Count == 0)
      {
        // まだ作ったことない料理
        return SingletonMonoBehaviour<OrderEvaluator>.Instance.EvaluationNone;
      }
      else
      {
        // 作った日
        var averagePoint = orderList.Average(v => v.evaluatedPoint);
        // The cast drops the fraction; e.g. points 70 and 75 average to 72.5, which is evaluated
        // as 72.
        return SingletonMonoBehaviour<OrderEvaluator>.Instance.Evaluate((int)averagePoint);
      }
    }

    public LocalizedTextReference FindEvaluateMessage(Recipe recipe, Character character) {
      List<Order> orderList = SingletonMonoBehaviour<OrderHistory>.Instance.FindOrdersFromCharacterAreRecipe(recipe, character);
      if (orderList.Count == 0) {
        // まだ作ったことない料理
        return new LocalizedTextReference(null, "#" + SingletonMonoBehaviour<OrderEvaluator>.Instance.EvaluationNone.name);
      }
      else {
        // 作った日
        var averagePoint = orderList.Average(v => v.evaluatedPoint);
        // The average is cut off to an integer in the same way as in Evaluate, so both methods
        // grade the same orders alike.
        var evaluation = SingletonMonoBehaviour<OrderEvaluator>.Instance.Evaluate((int)averagePoint);
        return new LocalizedTextReference(null, "#" + evaluation.name);
      }
    }
  }
}
