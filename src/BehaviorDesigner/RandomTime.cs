/*
 * Behavior tree action that picks a random game time in whole seconds between two shared bounds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("ゲーム時間乱数取得(秒以下は切り捨て)")]
	public class RandomTime : Action
	{
		public SharedGameTime minTime;
		public SharedGameTime maxTime;
		public SharedGameTime result;

		public override TaskStatus OnUpdate()
		{
			// Integer division drops fractions, so 90.7 s becomes 90. Random.Range with ints
			// excludes max, so bounds of 90 and 120 give 90 to 119 seconds.
			long min = minTime.Value.Ticks / System.TimeSpan.TicksPerSecond;
			long max = maxTime.Value.Ticks / System.TimeSpan.TicksPerSecond;
			int random = UnityEngine.Random.Range (((int)min), ((int)max));
			if (result.IsShared)
			{
				result.SetValue (new GameTime (random * System.TimeSpan.TicksPerSecond));
			}
			return TaskStatus.Success;
		}
	}
}
