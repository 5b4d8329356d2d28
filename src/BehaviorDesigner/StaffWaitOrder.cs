/*
 * Behavior-tree action that starts the NPC's order wait, passing the shared timeout and timeout
 * state. It succeeds at once rather than waiting itself.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("オーダーが予約できるようになるまで待機")]
	public class StaffWaitOrder : Action
	{
		public SharedGameTime timeOut;

		public SharedNpcState timeOutState;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			npc.StartWaitOrder(timeOut.Value, timeOutState.Value);
			return TaskStatus.Success;
		}
	}
}
