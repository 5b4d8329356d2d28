/*
 * Singleton component that scores orders. UpdateOrderEvaluation adds a base value, a rank point,
 * the taste, temperature and mouthfeel points from DishEvaluator, and the staff service points
 * into order.evaluatedPoint. Evaluate then clamps that value and maps it to the first Evaluation
 * whose range contains it. EvaluateOrderList averages the stored points of several orders and
 * evaluates the average.
 */
namespace BRIMELIN
{
  using System.Collections.Generic;
  using UnityEngine;

  public class OrderEvaluator : SingletonMonoBehaviour<OrderEvaluator>
  {
    /// <summary>
    /// Fixed starting points added to every order whose eaten dish has a recipe.
    /// </summary>
    static readonly int BaseEvaluatePoint = 30;

    [SerializeField]
    private EvaluationList orderEvaluationList;

    [SerializeField]
    private Evaluation     orderEvaluationNone;

    /// <summary>
    /// Evaluate clamps points to the range from orderEvaluationLower to orderEvaluationUpper before
    /// matching ranges.
    /// </summary>
    [SerializeField]
    private int            orderEvaluationLower    = -100;

    [SerializeField]
    private int            orderEvaluationUpper    = 100;

    /// <summary>
    /// Used both when the customer left without eating and when there is no eaten dish or recipe.
    /// </summary>
    [SerializeField]
    private int            orderNotAteLeavedEvaluation = -100;            // 客が帰った時の評価


    public int OrderEvaluationLower { get { return orderEvaluationLower; } }
    public int OrderEvaluationUpper { get { return orderEvaluationUpper; } }

    public EvaluationList GetEvaluationList()
    {
      return orderEvaluationList;
    }

    public void UpdateOrderEvaluation(Order order)
    {
      if( order == null )
      {
        Debug.LogError("order is null");
        return;
      }
      var dishEvaluator = DishEvaluator.Instance;
      var customer = order.customer;
      var ateDish = order.ateDish;

      // Early exit: the taste, temperature and mouthfeel fields keep their previous values, and
      // only the total and the evaluation are set.
      if( order.IsOrderCustomerNotAteLeft )
      {
        order.evaluatedPoint = orderNotAteLeavedEvaluation;
        order.evaluation     = Evaluate(order.evaluatedPoint);
        return;
      }

      if( ateDish == null || ateDish.Recipe == null )
      {
        order.evaluatedPoint = orderNotAteLeavedEvaluation;
        order.evaluation     = Evaluate(order.evaluatedPoint);
        return;
      }

      order.evaluatedTaste       = dishEvaluator.EvaluateTaste(ateDish.MainTaste, ateDish.SubTaste, ateDish.MusicActionBonusPoint, customer.gustatorySense, customer.favoritedTaste, customer.unfavoritedTaste);
      order.evaluatedTemperature = dishEvaluator.EvaluateTemperature(ateDish.Recipe.dishTemperature, ateDish.MusicActionBonusPoint, customer.favoritedTemperature, customer.unfavoritedTemperature);
      order.evaluatedMouthfeel   = dishEvaluator.EvaluateMouthfeel( ateDish.Mouthfeel, ateDish.MusicActionBonusPoint, customer.favoritedMouthfeel, customer.unfavoritedMouthfeel);

      // For example, Rank 2 plus FoodStuffBonus 1 gives 3, which GetRankPoint converts to points.
      var bonusSum =  ateDish.Rank + ateDish.FoodStuffBonus ;
      var rankPoint =  dishEvaluator.GetRankPoint( bonusSum );
      // For example, 30 + rank point 10 + taste 5 + temperature 0 + mouthfeel -3 + staff service 2
      // = 44.
      order.evaluatedPoint = BaseEvaluatePoint
                            + rankPoint
                            + order.evaluatedTaste
                            + order.evaluatedTemperature
                            + order.evaluatedMouthfeel
                            + order.evaluatedStaffService;

      order.evaluation   = Evaluate(order.evaluatedPoint);
    }

    public Evaluation EvaluationNone
    {
      get
      {
        return orderEvaluationNone;
      }
    }
    /// <summary>
    /// Clamps first, so 150 becomes 100 under the default bounds. Then it returns the first list
    /// entry whose InRange accepts the value, which makes list order decide overlaps. It returns
    /// null if no range matches.
    /// </summary>
    public Evaluation Evaluate(int evaluationPoint)
    {
      if( evaluationPoint < orderEvaluationLower )
      {
        evaluationPoint = orderEvaluationLower;
      }
      else if( evaluationPoint > orderEvaluationUpper )
      {
        evaluationPoint = orderEvaluationUpper;
      }
      foreach (var evaluation in orderEvaluationList.list)
      {
        if(evaluation.InRange(evaluationPoint))
        {
          return evaluation;
        }
      }
      return null;
    }

    /// <summary>
    /// 注文リストでの評価を行う
    /// </summary>
    /// <param name="evaluation">評価の出力</param>
    /// <param name="orders">評価対象の注文リスト</param>
    /// <returns>ポイントを返す</returns>
    public int EvaluateOrderList(out Evaluation evaluation, List<Order> orders)
    {
      // An empty list returns orderEvaluationNone and 0, which avoids dividing by zero below.
      if( orders.Count == 0 )
      {
        evaluation = orderEvaluationNone;
        return 0;
      }

      var totalPoint = 0;
      foreach( var order in orders )
      {
        totalPoint += order.evaluatedPoint;
      }
      // Integer division truncates toward zero. For example, points 10 and 15 give 25 / 2 = 12,
      // and a total of -25 over 2 orders gives -12.
      var point = totalPoint / orders.Count;

      evaluation = Evaluate(point);
      return point;
    }
  }
}
