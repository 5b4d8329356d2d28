/*
 * Behavior tree action that looks up a named child of the target, or of the task's own object when
 * no target is set, and stores it.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("子オブジェクトを取得")]
	public class FindChildGameObject : Action
	{
		public SharedGameObject target;
		public SharedString objectName;

		[RequiredField]
		public SharedGameObject storeValue;

		public override TaskStatus OnUpdate()
		{
			var defaultGameObject = GetDefaultGameObject (target.Value);
			var defaultTransform = defaultGameObject.GetComponent<Transform> ();

			// FindChild matches direct children by name, and a slash-separated path reaches
			// deeper; on no match storeValue is left unchanged.
			var finded = defaultTransform.FindChild (objectName.Value);
			if (finded != null)
			{
				storeValue.Value = finded.gameObject;
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
