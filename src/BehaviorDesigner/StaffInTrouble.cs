/*
 * Behavior-tree condition that succeeds while the staff's repository condition reports InTrouble
 * and fails otherwise. The StaffEntity is cached in OnStart, and the condition is looked up again
 * on every update.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフトラブル状態か判定")]
	public class StaffInTrouble : Conditional
	{
		private StaffEntity staff;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			StaffCondition staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
			if (staffCondition.InTrouble)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
