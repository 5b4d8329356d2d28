/*
 * Action that sets the Npc's state from the shared state variable and succeeds; OnReset drops the
 * shared variable reference.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using UnityEngine.Assertions;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("Set AI State")]
	[TaskIcon("Assets/BRIMELIN/Editor/BehaviorDesigner/Icons/SetNpcState.png")]
	public class SetNpcState : Action
	{
		public SharedNpcState state;

		public override TaskStatus OnUpdate()
		{
			var npc = GetComponent<Npc>();
            npc.SetState(state.Value);
			return TaskStatus.Success;
		}

		public override void OnReset()
		{
            state = null;
		}
	}
}
