/*
 * Action that reports which navigation point an Occupier holds by writing it into result. The
 * Occupier comes from target, or from the agent when target is null. A missing Occupier fails, but
 * an Occupier holding no point still succeeds with result set to null, so callers must check the
 * value.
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
    [TaskDescription("占領しているオブジェクトまでの移動先のナビゲーションポイントを返す")]
    public class GetOccupiedObjectNavigationPoint : Action {
        public SharedGameObject target;
        public SharedNpcNavigationPoint result;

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

            result.Value = occupier.occupiablePoint;
            return TaskStatus.Success;
        }
    }
}
