/*
 * Action that starts a wait measured in game time on the Npc, passing the state to continue with,
 * and succeeds at once so the tree itself does not block.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("ゲーム時間で待機")]
	[TaskIcon("Assets/BRIMELIN/Editor/BehaviorDesigner/Icons/NpcWait.png")]
	public class NpcWaitGameTime : Action
	{
		public SharedGameTime waitGameTime;
		public SharedNpcState nextState;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			npc.StartGameTimeWait(waitGameTime.Value, nextState.Value);

			return TaskStatus.Success;
		}
	}
}
