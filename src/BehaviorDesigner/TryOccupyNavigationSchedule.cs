/*
 * Conditional that picks a navigation point from a schedule for the current game time and tries to
 * occupy it. The schedule comes from the shared variable if it is set, and otherwise from the
 * Npc's own navigationSchedule. The chosen point is stored in resultPoint only after a successful
 * occupation, so a failed attempt leaves it unchanged.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("タイムスケジュールにそって場所を占有する")]
    public class TryOccupyNavigationSchedule : Conditional {

        public SharedNpcNavigationSchedule schedule;
        public SharedNpcNavigationPoint resultPoint;

        public override TaskStatus OnUpdate()
        {
            Npc npc = GetComponent<Npc>();
            Occupier occupier = GetComponent<Occupier>();
            if ( occupier == null ) { return TaskStatus.Failure; }
            if ( npc.character == null ) { return TaskStatus.Failure; }
            if ( npc.navigationSchedule == null && schedule.Value == null ) { return TaskStatus.Failure; }

            // The shared schedule wins over the Npc's own: with both set, schedule.Value is used;
            // with only the Npc's set, that one is used.
            NpcNavigationSchedule action = schedule.Value;
            if ( action == null) {
                action = npc.navigationSchedule;
                if ( action == null) {
                    return TaskStatus.Failure; 
                }
            }


            var result = action.ChoiceNavigetionPoint(SingletonMonoBehaviour<GameTimer>.Instance.GameTime, null);
            if ( result.navigationPoint == null ) {
                return TaskStatus.Failure; 
            }
            if ( !OccupyService.TryOccupy(occupier, result.navigationPoint) ) {
                return TaskStatus.Failure;
            }
            resultPoint.Value = result.navigationPoint;
            return TaskStatus.Success;
        }
    }   
}
