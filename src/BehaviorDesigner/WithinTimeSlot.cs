/*
 * Behavior tree condition that succeeds when the current game time falls inside the shared
 * TimeSlot, as judged by its Within method.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("タイムスロットの範囲内か確認")]
	public class WithinTimeSlot : Conditional
	{
		public SharedTimeSlot timeSlot;

		public override TaskStatus OnUpdate()
		{
			var slot = timeSlot.Value;
			var now = SingletonMonoBehaviour<GameTimer>.Instance.GameTime;
			// An unset slot logs an error naming the object and fails instead of throwing.
			if (slot == null)
			{
				Debug.LogErrorFormat ("WithinTimeSlot TimeSlot is null. {0}", gameObject.name);
				return TaskStatus.Failure;
			}
			if (slot.Within (now))
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
