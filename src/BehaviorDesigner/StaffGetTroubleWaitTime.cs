/*
 * Behavior-tree action that writes the staff asset's troubleWaitTime into a shared GameTime
 * variable for other tasks, then succeeds. StaffTryResetTrouble reads the same setting directly.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("トラブル状態時の待機時間")]
	public class StaffGetTroubleWaitTime : Action
	{
		private StaffEntity staff;

		public SharedGameTime targetVariable;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			((SharedVariable)targetVariable).SetValue((object)staff.staff.troubleWaitTime);
			return TaskStatus.Success;
		}
	}
}
