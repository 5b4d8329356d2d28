/*
 * A staged camera of a story scene. Once enabled during a conversation it becomes
 * ConversationMainCamera's current camera, which mirrors its field of view onto the main camera
 * until the talk ends or this camera is disabled.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class ConversationCamera : MonoBehaviour
	{
		private bool current;

		public Camera GetCamera()
		{
			return this.GetComponent<Camera>();
		}

		private void OnEnable()
		{
			if (ConversationSequencer.InConversation && ConversationMainCamera.Instance != null)
			{
				ConversationMainCamera.Instance.ChangeCurrentCamera(this);
				this.current = true;
			}
		}

		private void OnDisable()
		{
			if (this.current && ConversationSequencer.InConversation && ConversationMainCamera.Instance != null)
			{
				ConversationMainCamera.Instance.ChangeCurrentCamera(null);
			}
			this.current = false;
		}
	}
}
