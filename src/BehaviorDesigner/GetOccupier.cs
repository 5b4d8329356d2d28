/*
 * Action whose update always logs an error naming the agent's game object and returns Failure; the
 * target and result fields are never read or written.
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
    [TaskDescription("占領者を返す")]
    public class GetOccupier : Action {
        public SharedGameObject target;
        public SharedGameObject result;

        public override TaskStatus OnUpdate() {
            Debug.LogError("GetOccupierは廃止されました。 " + gameObject.name);
            return TaskStatus.Failure;
        }
    }
}
