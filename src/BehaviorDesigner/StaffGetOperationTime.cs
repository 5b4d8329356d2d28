/*
 * Behavior-tree action that reads the staff's operation time from its repository condition and
 * stores that GameTime in a shared variable, succeeding every time. The value is fetched fresh on
 * each update rather than cached.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("作業評価後の作業時間取得")]
	internal class StaffGetOperationTime : Action
	{
		public SharedGameTime targetVariable;

		private StaffEntity staff;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			StaffCondition staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
			GameTime operationTime = staffCondition.GetOperationTime();
			((SharedVariable)targetVariable).SetValue((object)operationTime);
			return TaskStatus.Success;
		}
	}
}
