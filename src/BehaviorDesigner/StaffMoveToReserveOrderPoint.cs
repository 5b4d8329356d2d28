/*
 * Action that starts the Npc moving toward a staff point worked out from a reserved order, passing
 * the target point and the two shared states. Components are cached in OnStart. The task succeeds
 * as soon as the move has been started rather than waiting for it to finish.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// 目的地を予約済みオーダーを起点に移動先を計算して移動する。
    /// </summary>
    [TaskCategory("BRIMELIN")]
    [TaskDescription("店員用予約場所まで移動")]
    [TaskIcon("Assets/BRIMELIN/Editor/BehaviorDesigner/Icons/NpcMove.png")]
    public class StaffMoveToReserveOrderPoint : Action {
        public SharedNpcNavigationPoint target;
        public SharedNpcState nextState;
        public SharedNpcState lostReserveOrderState;
        public bool continueOccupy;
        private Npc npc;
        private Occupier occupier;

        public override void OnStart() {
            npc = GetComponent<Npc>();
            occupier = GetComponent<Occupier>();
        }

        public override TaskStatus OnUpdate()
        {
            npc.StartMoveStaffReserveOrderPoint(target.Value, nextState.Value, lostReserveOrderState.Value);
            // Unless continueOccupy is set, the agent gives up its current occupied point as soon
            // as the move starts; an agent without an Occupier skips this step.
            if ( !continueOccupy && occupier != null ) {
                OccupyService.Unoccupy(occupier);
            }
   
            return TaskStatus.Success;
        }

    }

}
