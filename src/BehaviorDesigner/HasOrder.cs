/*
 * Condition that succeeds when the agent's OrderContractor currently holds an order and fails
 * otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// 自身がオーダーを持っているか判定
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("自身がオーダーを持っているか判定")]
    public class HasOrder : Conditional
    {
        public SharedOrderList orderList;

        OrderContractor contractor = null;
        /// <summary>
        /// The contractor is cached when the task starts; an agent without one fails on every
        /// update and logs an error.
        /// </summary>
        public override void OnStart()
        {
            contractor = GetComponent<OrderContractor>();
        }

        public override TaskStatus OnUpdate()
        {
            if (contractor == null)
            {
                Debug.LogError("TryTakeOrder contractor is null");
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            // A missing order is an ordinary negative answer and is not logged, unlike a missing
            // contractor.
            if (order == null)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }

    }
}
