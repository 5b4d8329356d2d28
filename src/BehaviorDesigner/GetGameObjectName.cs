/*
 * Behavior tree action that stores the target object's name in a shared string, and fails when no
 * target is set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;


namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("GameObjectの名前取得")]
	public class GetGameObjectName : Action
	{
		public SharedGameObject target;
		public SharedString result;

		public override TaskStatus OnUpdate()
		{
			var gameObj = target.Value;
			if (gameObj == null)
			{
				return TaskStatus.Failure;
			}
			result.Value = gameObj.name;
			return TaskStatus.Success;
		}
	}
}
