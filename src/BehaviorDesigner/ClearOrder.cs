/*
 * Action that clears the order held by the agent's OrderContractor, looking the component up on
 * every update instead of caching it; it fails with a warning when the component is absent.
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
    [TaskDescription("自身のオーダーをクリアする")]
    public class ClearOrder : Action {
        public override TaskStatus OnUpdate()
        {
            OrderContractor contractor = GetComponent<OrderContractor>();
            if ( contractor == null ) {
                Debug.LogWarning("ClearOrder contractor is null");
                return TaskStatus.Failure;
            }
            contractor.ClearOrder();

            return TaskStatus.Success;
        }
    }
}
