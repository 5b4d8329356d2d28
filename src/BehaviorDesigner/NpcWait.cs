/*
 * Action that hands a wait of waitTime to the Npc via StartWait, along with the state to move to,
 * and succeeds in the same update so the tree itself does not wait.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPC専用待機")]
	[TaskIcon("Assets/BRIMELIN/Editor/BehaviorDesigner/Icons/NpcWait.png")]
	public class NpcWait : Action
	{
		public SharedFloat waitTime;
        public SharedNpcState nextState;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			npc.StartWait(waitTime.Value, nextState.Value);

			return TaskStatus.Success;
		}
	}
}
