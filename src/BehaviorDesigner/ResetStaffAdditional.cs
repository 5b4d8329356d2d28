/*
 * Behavior-tree action that looks up this staff's condition in the repository and clears its
 * additional effects, always reporting success. The StaffEntity is cached once in OnStart.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフ追加効果リセット")]
	public class ResetStaffAdditional : Action
	{
		private StaffEntity staff;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			StaffCondition staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
			staffCondition.ResetAdditionals();
			return TaskStatus.Success;
		}
	}
}
