/*
 * Condition that succeeds when the OrderRepository singleton reports its working order list as
 * empty, with true passed to IsWorkinigOrderEmpty, and fails otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// 作業中のオーダーは空
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("作業中のオーダーは空")]
    public class IsWorkingOrderEmpty : Conditional
    {
        public override TaskStatus OnUpdate()
        {
            //作業中のオーダーリストが空だったら成功
            if (SingletonMonoBehaviour<OrderRepository>.Instance.IsWorkinigOrderEmpty(true))
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }

    }
}
