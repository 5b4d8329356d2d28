/*
 * Behavior tree action that writes the interval of the configured CustomerSpawnInterval into a
 * shared GameTime.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
	/// <summary>
	/// お客の生成間隔を取得するタスク
	/// </summary>
	[TaskCategory("BRIMELIN")]
	[TaskDescription("お客の生成間隔を取得する")]
	public class GetCustomerSpawnInterval : Action
	{
		public CustomerSpawnInterval spawnInterval;
		public SharedGameTime result;

		public override TaskStatus OnUpdate()
		{
			if (result.IsShared)
			{
				// Written only when result is bound to a shared variable; the task succeeds either
				// way.
				result.SetValue(spawnInterval.GetInterval());
			}
			return TaskStatus.Success;
		}
	}
}
