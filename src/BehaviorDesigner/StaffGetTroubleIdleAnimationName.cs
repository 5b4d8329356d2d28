/*
 * Behavior-tree action that copies the staff asset's trouble idle animation name into a shared
 * string for other tasks to read. It always succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("トラブル待機アニメーション名")]
	public class StaffGetTroubleIdleAnimationName : Action
	{
		private StaffEntity staff;

		public SharedString targetVariable;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			((SharedVariable)targetVariable).SetValue((object)staff.staff.troubleIdleAnimationName);
			return TaskStatus.Success;
		}
	}
}
