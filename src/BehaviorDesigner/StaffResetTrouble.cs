/*
 * Behavior-tree action that clears the staff's trouble state unconditionally, passing the current
 * game time to the condition, then succeeds. Unlike StaffTryResetTrouble it ignores the wait time
 * and leaves additional effects untouched.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフトラブルを解除")]
	public class StaffResetTrouble : Action
	{
		private StaffEntity staff;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			StaffCondition staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
			staffCondition.ResetTrouble(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
			return TaskStatus.Success;
		}
	}
}
