/*
 * Action that calls the Npc's StartWaitAnimation with the shared next state and returns Success in
 * the same update, leaving the waiting to the Npc.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("アニメーション再生して待機")]
	public class NpcWaitAnimation : Action
	{
		public SharedNpcState nextState;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			npc.StartWaitAnimation(nextState.Value);
			return TaskStatus.Success;
		}
	}
}
