/*
 * Action that starts a wait on the Npc tied to a time slot, passing the within flag (true by
 * default) and nextState as the state that follows; returns Success at once.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("指定の時間内になるまで待機")]
	[TaskIcon("Assets/BRIMELIN/Editor/BehaviorDesigner/Icons/NpcWait.png")]
	public class NpcWaitTimeSlot : Action
	{
		public SharedTimeSlot timeSlot;
		public SharedNpcState nextState;

		private Npc npc;
		public bool within = true;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			npc.StartTimeSlotWait(timeSlot.Value, within, nextState.Value);

			return TaskStatus.Success;
		}
	}
}
