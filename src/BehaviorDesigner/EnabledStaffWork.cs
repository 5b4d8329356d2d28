/*
 * Behavior tree condition that succeeds when the staff condition of this object's StaffEntity
 * allows cafe work.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("スタッフが働くか？")]
	public class EnabledStaffWork : Conditional
	{
		StaffEntity staffEntity;

		public override void OnStart()
		{
			staffEntity = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			// An object without a StaffEntity counts as not working instead of raising an error.
			if (staffEntity == null)
			{
				return TaskStatus.Failure;
			}
			var staffCondition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staffEntity.staff);
			if (staffCondition.EnableCafeWork)
			{
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
