/*
 * Conditional that makes the agent occupy an unoccupied point from the shared navigation group and
 * writes the taken point to resultPoint. A missing Occupier or group, no free point, or a failed
 * occupation all return Failure.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("オブジェクトの占領を試みる")]
    public class TryOccupyObject : Conditional {

        public SharedNpcNavigationGroup group;
        public SharedNpcNavigationPoint resultPoint;

        public override TaskStatus OnUpdate()
        {
            Occupier occupier = GetComponent<Occupier>();
            if ( occupier == null ) { return TaskStatus.Failure; }
            if ( group.Value == null ) { return TaskStatus.Failure; }

            // In debug builds with the fixed-seat switch on, a group named CustomerSeat first
            // tries the fixed seat point; if that occupation fails, the task falls back to the
            // normal search.
            if ( Debug.isDebugBuild && CharacterConditionMonitor.EnableDebugFixedCustomerSeat && group.Value.name == "CustomerSeat" ) {
                if ( OccupyService.TryOccupy(occupier, CharacterConditionMonitor.FixedCustomerSeatPoint)) {
                    resultPoint.Value = CharacterConditionMonitor.FixedCustomerSeatPoint;
                    return TaskStatus.Success;
                }
            }
            var occupiableObject = group.Value.FindUnoccupiedObject();
            if ( occupiableObject == null ) {
                return TaskStatus.Failure; 
            }
            if ( !OccupyService.TryOccupy(occupier, occupiableObject) ) {
                return TaskStatus.Failure;
            }
            resultPoint.Value = occupiableObject;
            return TaskStatus.Success;
        }
    }   
}
