/*
 * Adds the agent's current order to a shared order list with Enqueue; DropOrder is the counterpart
 * that removes it.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// オーダーリストに追加
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("オーダーリストに追加")]
    public class PushOrder : Action
    {
        //これから完了させようとしているオーダーのリスト
        public SharedOrderList orderList;

        public override TaskStatus OnUpdate()
        {
            var orders = orderList.Value;


            // The checks run in this order: contractor, then the shared list, then the order. Each
            // failure logs a warning that includes the agent's name.
            OrderContractor contractor = GetComponent<OrderContractor>();
            if (contractor == null)
            {
                Debug.LogWarning("PushOrder contractor is null " + gameObject.name);
                return TaskStatus.Failure;
            }

            if (orders == null)
            {
                Debug.LogWarning("PushOrder tergetList is null. " + gameObject.name);
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                Debug.LogWarning("PushOrder order is null. " + gameObject.name);
                return TaskStatus.Failure;
            }

            orders.Enqueue(order);
            return TaskStatus.Success;
        }
    }
}
