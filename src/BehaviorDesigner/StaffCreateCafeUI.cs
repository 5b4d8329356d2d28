/*
 * Behavior-tree action that passes the operation held in a shared variable to the StaffEntity,
 * which builds the cafe state UI for it. It always succeeds.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフの作業結果のアイコン表示を行う")]
	public class StaffCreateCafeUI : Action
	{
		public SharedStaffOperation staffOperation;

		private StaffEntity staff;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			staff.CreateCafeStateUI(staffOperation.Value);
			return TaskStatus.Success;
		}
	}
}
