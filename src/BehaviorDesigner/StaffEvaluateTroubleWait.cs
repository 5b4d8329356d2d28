/*
 * Behavior-tree condition that succeeds only while the staff is in trouble and a random roll falls
 * below the staff's troubleWorkSkipRate.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフトラブル待機状態に入るか評価")]
	public class StaffEvaluateTroubleWait : Conditional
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
				// For example, a rate of 0.3 passes a roll of 0.25 but not a roll of 0.3, and a
				// rate of 0 never passes.
				float num = Random.Range(0f, 1f);
				if (num < staff.staff.troubleWorkSkipRate)
				{
					return TaskStatus.Success;
				}
			}
			return TaskStatus.Failure;
		}
	}
}
