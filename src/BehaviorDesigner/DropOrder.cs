/*
 * Removes the agent's current order from a shared order list and reports whether the order was
 * actually in it.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{

    /// <summary>
    /// オーダーリスト上からのオーダーを取り除く
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("オーダーリスト上からのオーダーを取り除く")]
    public class DropOrder : Action
    {
        //これから完了させようとしているオーダーのリスト
        public SharedOrderList orderList;

        public override TaskStatus OnUpdate()
        {

            var orders = orderList.Value;

            //リストから自分のオーダーを除外
            OrderContractor contractor = GetComponent<OrderContractor>();
            Order order = contractor.FindOrder();

            // Fails when Remove returns false, meaning the order was not in the list. The
            // contractor is fetched again on every update instead of being cached.
            if (orders.Remove(order))
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
