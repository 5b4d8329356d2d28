/*
 * Action that releases the occupation held by the target's Occupier, or by the agent's own when
 * target holds null, through OccupyService.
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
    [TaskDescription("占領を解除する、targetの指定がNULLの場合は自身を示す")]
    public class UnoccupyObject : Action {
        
        public SharedGameObject target;

        public override TaskStatus OnUpdate()
        {
            Occupier occupier = null;
            if ( target.Value != null ) {
                occupier = target.Value.GetComponent<Occupier>();
            } else {
                occupier = GetComponent<Occupier>();
            }

            if ( occupier == null ) { return TaskStatus.Failure; }
            // An occupier that is already free counts as success, so running the task repeatedly
            // is harmless; only a missing Occupier fails.
            if ( !occupier.Occupied ) { return TaskStatus.Success; }

            OccupyService.Unoccupy(occupier);
            return TaskStatus.Success;
        }
    }

}
