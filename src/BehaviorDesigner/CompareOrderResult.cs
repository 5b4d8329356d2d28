/*
 * Conditional that succeeds only when the agent's OrderContractor holds an order whose result
 * equals the configured value. A missing contractor, a missing order and a different result all
 * yield Failure without logging, so the tree can branch on it quietly.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("オーダー結果を比較する")]
    public class CompareOrderResult : Conditional {
        public Order.OrderResult result;

        public override TaskStatus OnUpdate()
        {
            OrderContractor contractor = GetComponent<OrderContractor>();
            if ( contractor == null ) {
                return TaskStatus.Failure;
            }
            Order order = contractor.FindOrder();
            if ( order == null ) {
                return TaskStatus.Failure;
            }
            if ( order.result != result ) {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }


    }
}
