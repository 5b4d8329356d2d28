/*
 * Conditional that gates spawning by counting the pool's active objects in the given scene and
 * succeeding only while that count is below spawnLimit.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("フィールド上のお客が生成可能？")]
	public class IsSpawnableFieldCustomer : Conditional
	{
		public NpcPool customerPool;
		public NpcNavigationScene scene;
		public int spawnLimit = 5;
		
		public override TaskStatus OnUpdate()
		{
			NpcPoolEntity customerEntity = customerPool.GetPoolEntity();

			int count = customerEntity.GetActiveSceneObjectCount(scene);

			// Strict less-than: with the default limit of 5, counts 0 to 4 succeed and a fifth
			// active object makes it fail.
			if (count < spawnLimit)
			{
				return TaskStatus.Success;
			}
			
			return TaskStatus.Failure;
		}
	}
}
