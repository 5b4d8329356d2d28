/*
 * Saves the main camera's state when a conversation starts and restores it when the conversation
 * finishes. The saved state is the camera's parent, world pose and field of view, its
 * depth-of-field focus and enabled flag, and the enabled flags of the wall-clip and free-look
 * components on the camera's grandparent. Those two components are switched off for the length of
 * the talk. Awake subscribes to the sequencer's static OnStarted and OnFinished events. While a
 * conversation camera is set through ChangeCurrentCamera, Update copies its field of view every
 * frame.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class ConversationMainCamera : SingletonMonoBehaviour<ConversationMainCamera>
	{

		/// <summary>
		/// When left unassigned, MainCamera falls back to Camera.main.
		/// </summary>
		public Camera mainCamera;		// カメラ

		private Quaternion  rotation = new Quaternion();
		private Vector3     position = new Vector3();
		private Transform   cameraParent;
		private float       fov;

		private UnityStandardAssets.Cameras.ProtectCameraFromWallClip protectCameraFromWallClip;
		/// <summary>
		/// Enabled state captured at start, before the component is switched off, and written back
		/// at finish.
		/// </summary>
		private bool protectCameraFromWallClipEnabled;
		private UnityStandardAssets.Cameras.FreeLookCam freeLookCam;
		private bool freeLookCamEnabled;

		private UnityStandardAssets.CinematicEffects.DepthOfField depthOfField;
		private bool depthOfFieldEnabled;
		/// <summary>
		/// Focus in use before the conversation, put back at finish.
		/// </summary>
		private Transform depthOfFieldFocusTransformBackup;
		/// <summary>
		/// Player actor's transform, used as the neutral focus; cleared at finish so it is looked
		/// up again for the next talk.
		/// </summary>
		private Transform depthOfFieldFocusTransformDefault;

		/// <summary>
		/// Both conversation events reset this, so a camera from an earlier talk never drives the
		/// next one.
		/// </summary>
		private ConversationCamera currentConversationCamera = null;

		public Camera MainCamera
		{
			get
			{
				if (mainCamera) {
					return mainCamera;
				}
				return Camera.main;
			}
		}
		
		public void ChangeCurrentCamera( ConversationCamera camera )
		{
			currentConversationCamera = camera;
		}

		public void ResetDepthOfFieldFocusTransform()
		{
			// Acts only between start and finish, and only when the camera has a DepthOfField. If
			// the player actor was missing at start, the default is looked up again here; if it is
			// still missing, the focus becomes null.
			if( depthOfField != null ) {
				if (depthOfFieldFocusTransformDefault == null) {
					ResetDepthOfFieldFocusTransformDefault();
				}
				depthOfField.focus.transform = depthOfFieldFocusTransformDefault;
			}
		}

		public void SetDepthOfFieldFocusTransform(Transform targetTransform)
		{
			if( depthOfField != null ) {
				depthOfField.focus.transform = targetTransform;
			}
		}

		protected override void Awake() {
			base.Awake();
			ConversationSequencer.OnStarted += ConversationOnStarted;
			ConversationSequencer.OnFinished += ConversationOnFinished;
		}

		protected void OnDestroy() {
			ConversationSequencer.OnStarted -= ConversationOnStarted;
			ConversationSequencer.OnFinished -= ConversationOnFinished;
		}

		protected void Update() {
			
			if (currentConversationCamera == null) {
				return;
			}
			
			// Only the field of view is mirrored; position and rotation are left to other code.
			MainCamera.fieldOfView = currentConversationCamera.GetCamera().fieldOfView;
		}

		private void ResetDepthOfFieldFocusTransformDefault()
		{
			var playerActor = CharacterRollDefiner.Instance.playerCharacter.GetActor();
			// With no player actor, the previous default is kept.
			if( playerActor != null ) {
				depthOfFieldFocusTransformDefault = playerActor.gameObject.transform;
			}
		}

		private void ConversationOnStarted()
		{
			currentConversationCamera = null;

			position = MainCamera.transform.position;
			rotation = MainCamera.transform.rotation;
			// The parent is restored with SetParent before the world pose is written, so the saved
			// position and rotation land exactly under the original parent.
			cameraParent = MainCamera.transform.parent;
			fov = MainCamera.fieldOfView;

			depthOfField = MainCamera.gameObject.GetComponent<UnityStandardAssets.CinematicEffects.DepthOfField>();
			if (depthOfField) {
				depthOfFieldFocusTransformBackup = depthOfField.focus.transform;
				depthOfFieldEnabled = depthOfField.enabled;
			}
			ResetDepthOfFieldFocusTransformDefault();


			// Both rig components are looked for two levels up. If the camera has no grandparent,
			// neither component is touched.
			if( cameraParent != null && cameraParent.parent != null ) {
				protectCameraFromWallClip = cameraParent.parent.GetComponent<UnityStandardAssets.Cameras.ProtectCameraFromWallClip>();
				if( protectCameraFromWallClip != null ) {
					protectCameraFromWallClipEnabled = protectCameraFromWallClip.enabled;
					// Disabled so these Standard Assets rigs stop moving the camera while the
					// conversation controls it.
					protectCameraFromWallClip.enabled = false;
				}

				freeLookCam = cameraParent.parent.GetComponent<UnityStandardAssets.Cameras.FreeLookCam>();
				if( freeLookCam != null ) {
					freeLookCamEnabled = freeLookCam.enabled;
					freeLookCam.enabled = false;
				}
			}

		}

		private void ConversationOnFinished()
		{
			currentConversationCamera = null;

			MainCamera.transform.SetParent(cameraParent);
			MainCamera.transform.position = position;
			MainCamera.transform.rotation = rotation;
			MainCamera.fieldOfView = fov;
			
			if( protectCameraFromWallClip != null ) {
				protectCameraFromWallClip.enabled = protectCameraFromWallClipEnabled;
				// Nulling the reference makes a second finish a no-op for this component.
				protectCameraFromWallClip = null;
			}

			if( freeLookCam != null ) {
				freeLookCam.enabled = freeLookCamEnabled;
				freeLookCam = null;
			}

			if( depthOfField != null ) {
				depthOfField.focus.transform = depthOfFieldFocusTransformBackup;
				depthOfField.enabled = depthOfFieldEnabled;
				depthOfField = null;
				depthOfFieldFocusTransformDefault = null;
				depthOfFieldFocusTransformBackup = null;
			}
		}
	}
}
