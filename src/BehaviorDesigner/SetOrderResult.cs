/*
 * Writes an OrderResult chosen in the inspector onto the agent's current order.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{

    /// <summary>
    /// 注文の結果を設定
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("注文の結果を設定")]
    public class SetOrderResult : Action
    {
        /// <summary>
        /// Copied into order.result on every successful update, so each task instance always sets
        /// the same fixed result.
        /// </summary>
        public Order.OrderResult orderResult;

        public SetOrderResult()
        {

        }

        public override TaskStatus OnUpdate()
        {
            OrderContractor contractor = GetComponent<OrderContractor>();
            if (contractor == null)
            {
                Debug.LogError("SetOrderResult contractor is null." + gameObject.name);
                return TaskStatus.Failure;
            }

            // Fails and logs the agent's name when the contractor or its order is missing, so
            // result is only written to an existing order.
            Order order = contractor.FindOrder();

            if (order == null)
            {
                Debug.LogError("SetOrderResult order is null." + gameObject.name);
                return TaskStatus.Failure;
            }

            order.result = orderResult;

            return TaskStatus.Success;
        }
    }

}
