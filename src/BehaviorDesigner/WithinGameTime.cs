/*
 * Behavior tree condition that succeeds while the current game time lies inside a window given by
 * a start and a length.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("現在時刻が指定時間の範囲ないか判定")]
	public class WithinGameTime : Conditional
	{
		public SharedGameTime startTime;
		public SharedGameTime length;

		public override TaskStatus OnUpdate()
		{
			var now = SingletonMonoBehaviour<GameTimer>.Instance.GameTime;
			if (now.Ticks < startTime.Value.Ticks)
			{
				return TaskStatus.Failure;
			}
			// The window is half-open: with a start of 10:00 and a length of 1:00, the check
			// passes at 10:59 and fails at 11:00.
			if (now.Ticks >= (startTime.Value.Ticks + length.Value.Ticks))
			{
				return TaskStatus.Failure;
			}
			return TaskStatus.Success;
		}
	}
}
