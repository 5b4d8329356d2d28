/*
 * At Start, moves this object to eventPosition if the current scene is an event scene.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class CafeObjReplacement : MonoBehaviour
	{
		[SerializeField]
		private Vector3 eventPosition = Vector3.zero;

		private void Start()
		{
			if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene)
			{
				base.transform.position = eventPosition;
			}
		}
	}
}
