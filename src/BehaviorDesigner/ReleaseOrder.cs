/*
 * Has the agent's OrderContractor release its order, passing true, and always reports Success.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{

    /// <summary>
    /// ReleaseOrder
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("ReleaseOrder")]
    public class ReleaseOrder : Action
    {


        public override TaskStatus OnUpdate()
        {
            // The agent must carry an OrderContractor, because the result is used without a null
            // check.
            OrderContractor contractor = GetComponent<OrderContractor>();

            contractor.ReleaseOrder(true);

            return TaskStatus.Success;
        }
    }
}
