/*
 * Action that writes the fixed state field into the shared NpcState variable and always succeeds,
 * so a tree can switch the NPC's state at a chosen point.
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
    [TaskDescription("Set AI State")]
    public class SetSharedNpcState : Action {

        public NpcState state;

        public SharedNpcState sharedState;
        
        public override TaskStatus OnUpdate() {
            sharedState.Value = state;


            return TaskStatus.Success;
        }
    }
}
