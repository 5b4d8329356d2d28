/*
 * On Awake, places one copy of modelPrefab under each direct child of this object, with zero local
 * position and rotation and unit scale; nothing happens when no prefab is set.
 */
using UnityEngine;

namespace BRIMELIN {
	/// <summary>
	/// 表情のテストキャラ.
	/// </summary>
	public class EmotionCharaTest : MonoBehaviour {
		[SerializeField] private GameObject modelPrefab;

		private void Awake() {
			if ( modelPrefab == null ) {
				return;
			}

			foreach ( Transform child in transform ) {
				var model = Instantiate( modelPrefab, child );
				model.transform.localPosition = Vector3.zero;
				model.transform.localEulerAngles = Vector3.zero;
				model.transform.localScale = Vector3.one;
			}
		}
	}
}
