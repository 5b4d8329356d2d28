/*
 * Behavior-tree action that adds the shared integer amount to this staff's experience through its
 * repository condition, then succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフ経験値を加算")]
	public class StaffAddExperience : Action
	{
		public SharedInt experience;

		private StaffEntity staff;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			StaffCondition staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
			// The amount is read at update time, so earlier tasks can set it.
			staffCondition.AddExperience(experience.Value);
			return TaskStatus.Success;
		}
	}
}
