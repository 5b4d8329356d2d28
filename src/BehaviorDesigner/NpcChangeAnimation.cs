/*
 * Action that asks the Npc to play the named animation with the configured force, blend, loop and
 * face-reset flags, succeeding at once.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("アニメーション再生")]
	public class NpcChangeAnimation : Action
	{
		public SharedString animationName;
		public bool blend;
		public bool loop;
		public bool force = true;
		public bool isResetFace = true;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			// The trailing false and null arguments are fixed here and cannot be set from the
			// tree.
			npc.ChangeAnimation(animationName.Value, force, blend, loop, isResetFace, false, null);
			return TaskStatus.Success;
		}
	}
}
