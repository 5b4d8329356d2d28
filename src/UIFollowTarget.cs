/*
 * Keeps a screen-space UI element over a world object: each frame the target's position is
 * projected by the main camera, and Offset (in the canvas's reference units, scaled like the
 * canvas) is added. The element is hidden while the target is behind the camera.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class UIFollowTarget : MonoBehaviour
	{
		public Transform Target;

		public Vector2 Offset;

		public CanvasScaler CanvasScaler { private get; set; }

		private void LateUpdate()
		{
			Camera camera = Camera.main;
			if (this.Target == null || camera == null)
			{
				return;
			}

			Vector3 screenPosition = camera.WorldToScreenPoint(this.Target.position);
			float scale = 1.0f;
			if (this.CanvasScaler != null && this.CanvasScaler.referenceResolution.x > 0.0f)
			{
				scale = Screen.width / this.CanvasScaler.referenceResolution.x;
			}
			screenPosition.x += this.Offset.x * scale;
			screenPosition.y += this.Offset.y * scale;
			bool visible = screenPosition.z > 0.0f;
			screenPosition.z = 0.0f;
			this.transform.position = screenPosition;
			this.transform.localScale = visible ? Vector3.one : Vector3.zero;
		}
	}
}
