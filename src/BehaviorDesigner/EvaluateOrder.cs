/*
 * Has the OrderEvaluator singleton update the evaluation of the contractor's current order. It
 * then stamps the order with the game time at which that evaluation ran.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// オーダーの評価を行う
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("オーダーの評価を行う")]
    public class EvaluateOrder : Action
    {
        OrderContractor contractor = null;

        public override void OnStart()
        {
            contractor = GetComponent<OrderContractor>();
        }

        public override TaskStatus OnUpdate()
        {
            if (contractor == null)
            {
                Debug.LogError("OrderContractor contractor is null");
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                Debug.LogError("OrderContractor oder not Created");
                return TaskStatus.Failure;
            }

            SingletonMonoBehaviour<OrderEvaluator>.Instance.
                UpdateOrderEvaluation(order);

            // evaluateTime is assigned only after UpdateOrderEvaluation returns, so during that
            // call the order still holds its earlier value. The stamp is a new GameTime built from
            // the timer's current value.
            order.evaluateTime = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
            return TaskStatus.Success;
        }
    }
}
