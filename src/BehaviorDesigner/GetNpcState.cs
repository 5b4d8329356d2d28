/*
 * Action that copies the Npc's current state into the shared result variable, so later tasks in
 * the tree can compare or branch on it.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("Get AI State")]
	public class GetNpcState : Action
	{
		public SharedNpcState result;

		public override TaskStatus OnUpdate()
		{
			var npc = GetComponent<Npc>();
			result.Value = npc.state;
			return TaskStatus.Success;
		}

		public override void OnReset()
		{
			result = null;
		}
	}
}
