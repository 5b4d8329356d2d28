/*
 * Action that looks up the agent's OrderContractor and asks it for its current order, then returns
 * Success; unlike the drop variant it has no shared list fields.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("お客の場合注文/再注文リストから破棄")]
    public class CustomerTimeOutReleaseOrder : Action {

        public override TaskStatus OnUpdate()
        {
            OrderContractor contractor = GetComponent<OrderContractor>();            
            Order order = contractor.FindOrder();
            
            return TaskStatus.Success;
        }
    }
}
