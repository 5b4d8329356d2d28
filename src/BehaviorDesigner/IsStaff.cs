/*
 * Conditional that succeeds when a StaffEntity component is found on the GameObject at task start,
 * and fails when none is present.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("店員か判断")]
	public class IsStaff : Conditional
	{
		private StaffEntity staffEntity;

		public override void OnStart()
		{
			staffEntity = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			if (staffEntity != null)
			{
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
