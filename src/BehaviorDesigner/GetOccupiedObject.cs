/*
 * Action that resolves an Occupier from the target object, or from the agent itself when target
 * holds null. It fails when no Occupier is found. Otherwise it writes null into result and
 * succeeds, whether or not the occupier currently holds a point.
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
    [TaskDescription("自身が占領しているオブジェクトを返す")]
    public class GetOccupiedObject : Action {
        public SharedGameObject target;
        public SharedGameObject result;

        public override TaskStatus OnUpdate() {

            Occupier occupier = null;
            if ( target.Value != null ) {
                occupier = target.Value.GetComponent<Occupier>();
            } else {
                occupier = GetComponent<Occupier>();
            }
            if ( occupier == null ) { return TaskStatus.Failure; }

            if ( occupier.occupiablePoint == null ) {
                result.Value = null;
                return TaskStatus.Success;
            }

            Debug.LogError("TODO 要修正");

            result.Value = null;
            
            return TaskStatus.Success;
        }
    }
}
