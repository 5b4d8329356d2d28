/*
 * Condition that succeeds exactly when the OrderRepository singleton reports a customer in the
 * cafe and fails otherwise. It reads no state from the agent.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// カフェ内にお客がいる
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("カフェ内にお客がいる")]
    public class ExistsCustomer : Conditional
    {
        public override TaskStatus OnUpdate()
        {
            if (SingletonMonoBehaviour<OrderRepository>.Instance.ExistsCustomer())
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }

    }
}
