/*
 * Conditional that succeeds when the agent's Occupier currently occupies a point and, if a group
 * is set, that point belongs to the group. With the group null, any occupation passes. A missing
 * Occupier, no occupation, or a point outside the group all fail.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("占領済みか？, グループ指定の場合占領先が指定のグループか判定する")]
    public class IsOccupied : Conditional {
        public SharedNpcNavigationGroup group;

        public override TaskStatus OnUpdate() {

            Occupier occupier = GetComponent<Occupier>();
            if ( occupier == null ) { return TaskStatus.Failure; }
            if ( !occupier.Occupied ) { return TaskStatus.Failure; }
            if ( group.Value == null ) {
                return TaskStatus.Success;
            }
            NpcNavigationGroup occupiableGroup = (NpcNavigationGroup) group.Value;
            if ( occupiableGroup.HasContain(occupier.occupiablePoint)) {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
