/*
 * Action that forces the state of another Npc, given by a shared GameObject, to the shared state
 * value; it fails only when no target is set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	public class NpcForceOverwriteState : Action
	{
		public SharedGameObject target;
		public SharedNpcState state;

		public override TaskStatus OnUpdate()
		{
			if (target.Value == null)
			{
				return TaskStatus.Failure;
			}

			var npc = target.Value.GetComponent<Npc>();
			npc.SetForceOverWriteState(state.Value);
			return TaskStatus.Success;
		}
	}
}
