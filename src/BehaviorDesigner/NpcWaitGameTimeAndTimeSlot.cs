/*
 * Action that starts a combined wait on the Npc from a game-time duration and a time slot, with
 * timeSlotWithin passed as the slot flag and nextState as the follow-up state; it succeeds
 * immediately.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("ゲーム時間で待機")]
	[TaskIcon("Assets/BRIMELIN/Editor/BehaviorDesigner/Icons/NpcWait.png")]
	public class NpcWaitGameTimeAndTimeSlot : Action
	{
		public SharedTimeSlot timeSlot;
		public bool timeSlotWithin;
		public SharedGameTime waitGameTime;
		public SharedNpcState nextState;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			npc.StartGameTimeAndTimeSlotWait(waitGameTime.Value, timeSlot.Value, timeSlotWithin, nextState.Value);

			return TaskStatus.Success;
		}
	}
}
