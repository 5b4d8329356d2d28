/*
 * Behavior-tree condition that succeeds only when the StaffEntity on this object refers to the
 * same staff asset assigned in the inspector.
 */
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN/Staff")]
	[TaskDescription("スタッフ比較")]
	public class CompareStaff : Conditional
	{
		public Staff staff;

		private StaffEntity staffEntity;

		public override void OnStart()
		{
			staffEntity = GetComponent<StaffEntity>();
		}

		public override TaskStatus OnUpdate()
		{
			// A missing StaffEntity fails instead of throwing.
			if ((UnityEngine.Object)staffEntity == (UnityEngine.Object)null)
			{
				return TaskStatus.Failure;
			}
			if ((UnityEngine.Object)staffEntity.staff != (UnityEngine.Object)staff)
			{
				return TaskStatus.Failure;
			}
			return TaskStatus.Success;
		}
	}
}
