/*
 * Behavior-tree condition that compares the staff's last recorded operation from the condition
 * repository with the operation in a shared variable. It succeeds only when both are the same
 * non-null object.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフ作業結果比較")]
	public class CompareStaffOpration : Conditional
	{
		public SharedStaffOperation staffOperation;

		private StaffEntity staff;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			StaffCondition staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
			// If no operation has been recorded yet, the task fails, even when the shared variable
			// is also null.
			if ((UnityEngine.Object)staffCondition.LastOperation == (UnityEngine.Object)null)
			{
				return TaskStatus.Failure;
			}
			if ((UnityEngine.Object)staffOperation.Value == (UnityEngine.Object)staffCondition.LastOperation)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
