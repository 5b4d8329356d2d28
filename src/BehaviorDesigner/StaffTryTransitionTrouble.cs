/*
 * Behavior-tree condition that succeeds if the staff is already in trouble, or if the operation
 * evaluator moves it into trouble at the current game time. Otherwise it fails.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("トラブル状態への遷移")]
	public class StaffTryTransitionTrouble : Conditional
	{
		private StaffEntity staff;

		public override void OnStart()
		{
			staff = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			StaffCondition staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
			// This early return means the evaluator is consulted only for staff not already in
			// trouble.
			if (staffCondition.InTrouble)
			{
				return TaskStatus.Success;
			}
			if (SingletonMonoBehaviour<StaffOperationEvaluator>.Instance.TryTransitionTrouble(staffCondition, SingletonMonoBehaviour<GameTimer>.Instance.GameTime))
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
