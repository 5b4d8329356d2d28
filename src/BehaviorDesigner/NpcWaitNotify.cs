/*
 * Action that starts a wait for a notify on the Npc, giving a timeout and a state to use on
 * timeout besides the normal next state.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("特定の通知があるまで待機")]
	public class NpcWaitNotify : Action
	{
		public SharedNpcNotify waitNotify;
		public SharedNpcState nextState;
		public SharedGameTime timeOut;
		public SharedNpcState timeOutState;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			// Passes null for the cancel-order list, the one difference from NpcWaitOrderNotify.
			npc.StartWaitNotify(waitNotify.Value, nextState.Value, timeOut.Value, timeOutState.Value, null);

			return TaskStatus.Success;
		}
	}
}
