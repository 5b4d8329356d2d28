/*
 * Behavior-tree action that copies the staff's last recorded operation from the condition
 * repository into a shared variable. Later tasks that take a SharedStaffOperation can then read
 * it.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフの最後の作業結果を得る")]
	internal class StaffGetLastOperation : Action
	{
		public SharedStaffOperation targetVariable;

		private StaffEntity staff;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			StaffCondition staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
			StaffOperation lastOperation = staffCondition.LastOperation;
			((SharedVariable)targetVariable).SetValue((object)lastOperation);
			return TaskStatus.Success;
		}
	}
}
