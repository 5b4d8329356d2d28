/*
 * Conditional that makes the agent's Occupier try to occupy the given navigation point through
 * OccupyService, succeeding only when that occupation goes through. A missing Occupier or a null
 * point fails before any attempt is made.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("オブジェクトの占領を試みる")]
    public class TryOccpuyNavigationPoint : Conditional {

        public SharedNpcNavigationPoint navigationPoint;

        public override TaskStatus OnUpdate()
        {
            Occupier occupier = GetComponent<Occupier>();
            if ( occupier == null ) { return TaskStatus.Failure; }
            if ( navigationPoint.Value == null ) { return TaskStatus.Failure; }
            if ( !OccupyService.TryOccupy(occupier, navigationPoint.Value) ) {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }   
}
