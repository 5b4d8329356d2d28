/*
 * Action that passes the shared animation name to the Npc as its idle animation and succeeds
 * immediately.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("アニメーション再生")]
    public class NpcSetIdleAnimation : Action
    {
        public SharedString animationName;

        private Npc npc;

        public override void OnStart()
        {
            npc = GetComponent<Npc>();
        }

        public override TaskStatus OnUpdate()
        {
            npc.SetIdleAnimationName(animationName.Value);
            return TaskStatus.Success;
        }
    }
}
