/*
 * Behavior-tree condition that fails while a troubled staff's wait is still running and otherwise
 * succeeds. When the wait ends it clears both the trouble and the additional effects.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("トラブル状態からの復帰")]
	public class StaffTryResetTrouble : Conditional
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
				// For example, trouble that started at tick 1000 with a wait of 500 keeps failing
				// until the game time reaches 1500.
				if (SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Ticks < staffCondition.trobuleStartTime.Ticks + staffCondition.staff.troubleWaitTime.Ticks)
				{
					return TaskStatus.Failure;
				}
				staffCondition.ResetTrouble(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
				staffCondition.ResetAdditionals();
			}
			return TaskStatus.Success;
		}
	}
}
