/*
 * Each frame, this deactivates its object while a story conversation runs, unless it is flagged to
 * stay active. Nothing here turns it back on.
 */
using UnityEngine;

namespace BRIMELIN {
	/// <summary>
	/// フィールド生物がイベントシーンで動いてしまうのを防ぐクラス
	/// </summary>
	public class EventSceneActiveChanger : MonoBehaviour {
		/// <summary>ストーリーイベント中にアクティブになるかどうか</summary>
		[SerializeField]
		bool isActiveInStoryScene = true;

		void Update () {
			if (ConversationSequencer.IsStoryConversation && isActiveInStoryScene == false) {
				gameObject.SetActive (false);
			}
		}
	}
}
