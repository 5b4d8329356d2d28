/*
 * Conditional that succeeds while the pool's entity does not report Empty, and fails once it does.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPCが生成可能か")]
	public class NpcSpawnable : Conditional
	{
		public NpcPool pool;

		public override TaskStatus OnUpdate()
		{
			NpcPoolEntity poolEntity = pool.GetPoolEntity();
			if (poolEntity.Empty == false)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
