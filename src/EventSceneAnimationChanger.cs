/*
 * Drives a character's Animator for event scenes by putting clips into a runtime
 * AnimatorOverrideController. Base clips alternate between two slots. Face clips go into a single
 * slot or a paired On/Off slot. Eye clips are assigned once in Start and picked later by an
 * integer parameter. Each base-clip change also updates the attachment, spring, texture and
 * look-at components found in children in Start, so Start must run before any clip change. Fades
 * go through the parent's shader alpha, and a realtime coroutine toggles the mouth parameter for
 * lip sync.
 */
namespace BRIMELIN
{
	using System.Collections;
	using UnityChan;
	using UnityEngine;
	using VoxelBusters.CoreLibrary;

	public class EventSceneAnimationChanger : MonoBehaviour, ICharacterAnimationEventsReceiver
	{
		[SerializeField]
		private AnimationList animationList;

		public AnimationList AnimationList
		{
			get
			{
				return this.animationList;
			}
		}

		public AnimationClip[] BaseAnimations
		{
			get
			{
				return this.animationList ? this.animationList.baseAnimations : null;
			}
		}

		public AnimationClip[] FaceAnimations
		{
			get
			{
				return this.animationList ? this.animationList.faceAnimations : null;
			}
		}

		public AnimationClip[] EyeAnimations
		{
			get
			{
				return this.animationList ? this.animationList.eyeAnimations : null;
			}
		}

		public AnimationClip CurrentBaseClip
		{
			get {
				// Returns the clip in the slot picked by the current index, which is the slot
				// written by the most recent base change.
				return this.overrideController[this.GetOverrideClipName(Layer.Base)];
			}
		}

		public float AutoLipSyncInterval
		{
			get
			{
				return this.autoLipSyncInterval;
			}

			set
			{
				this.autoLipSyncInterval = value;
			}
		}

		public bool IsAutoLipSync
		{
			get
			{
				return this.isAutoLipSync;
			}

			set
			{
				// Turning auto lip sync off forces the mouth parameter to false, so the mouth does
				// not stay open after the last toggle.
				this.isAutoLipSync = value;

				if (this.isEnableLipSync && !this.isAutoLipSync)
				{
					this.lipSyncValue = false;
					this.animator.SetBool("LipSyncValue", this.lipSyncValue);
				}
			}
		}

		/// <summary>
		/// Reports true only when the Animator exists and is initialized and an override controller
		/// is set, on top of Unity's own active-and-enabled state.
		/// </summary>
		public bool IsActiveAndEnabled
		{
			get
			{
				if (this.animator == null || !this.animator.isInitialized)
				{
					return false;
				}

				if (this.overrideController == null)
				{
					return false;
				}

				return this.isActiveAndEnabled;
			}
		}

		public string CurrentBaseClipName { get { return this.currentBaseClipName; } }
		public string CurrentFaceClipName { get { return this.currentFaceClipName; } }

		/// <summary>
		/// Override slot names: the base name gets the slot index appended ("EventBaseClip0" or
		/// "EventBaseClip1"), and the face name is used bare or with "On"/"Off" appended.
		/// </summary>
		private readonly string baseClipName = "EventBaseClip";
		private readonly string faceClipName = "EventFaceClip";

		[SerializeField]
		private bool isEnableLipSync = true;

		[SerializeField]
		private float autoLipSyncInterval = 0.2f;

		public enum Layer
		{
			Base = 0,
			Face,
			Eye,
			Num
		}

		public void SetAnimator(Animator animator)
		{
			this.animator = animator;
		}

		/// <summary>
		/// A controller passed in here is not destroyed by this component. If it is set before
		/// Start runs, Start will not create its own controller. This method does not assign the
		/// controller to the Animator.
		/// </summary>
		public void SetAnimatorOverrideController(AnimatorOverrideController overrideController)
		{
			this.overrideController = overrideController;
			this.isEnableDestroyOverrideController = false;
		}

		/// <summary>
		/// Setting the index to 1 makes the next ChangeAnimation flip it to 0, so that clip goes
		/// into "EventBaseClip0".
		/// </summary>
		public void ResetClipIndex()
		{
			this.currentBaseClipIndex = 1;
		}

		public void ResetAttachment()
		{
			if (this.attachmentChanger) {
				this.attachmentChanger.VisibleAttachmentsByAnimation(string.Empty);
			}
		}

		public void ResetSpringRatio()
		{			
			if (this.springRatioChanger) {
				// The spring ratio is read before and after the reset. The springs are reset only
				// when the ratio changed, so an unchanged ratio does not snap the springs.
				float ratio = this.springManager.dynamicRatio;
				this.springRatioChanger.SetDynamicRatioByAnimation(string.Empty);
				if (ratio != this.springManager.dynamicRatio) {
					this.ResetSpringManager();
				}
			}
		}
		
		public void ResetEventTexture() {
			if (this.eventTextureChanger) {
				this.eventTextureChanger.ChangeTexturesByAnimation(string.Empty);
			}
		}

		public void ResetLookAtIKParam() {
			if (this.lookAtIKParamSetter) {
				this.lookAtIKParamSetter.LookAtIKWeightByAnimation(string.Empty);
			}
		}

		public void ChangeAnimationFadeAlpha(string clipName, bool isResetFace, float fadeOutTime, float fadeTime, float fadeInTime, bool isResetSpring)
		{
			// Only one fade runs at a time. The stored enumerator is cleared only when the
			// coroutine finishes, so calls made while a fade is pending are dropped.
			if (this.changeAnimationFadeAlphaProc != null)
			{
				return;
			}

			this.changeAnimationFadeAlphaProc = this.ChangeAnimationFadeAlphaProc(clipName, isResetFace, fadeOutTime, fadeTime, fadeInTime, isResetSpring);
			this.StartCoroutine(this.changeAnimationFadeAlphaProc);
		}

		/// <summary>
		/// Looks up the base clip by its exact name and writes it into the free slot. Sets the
		/// ClipIndex, IsForce and IsBlend parameters, then updates the child changers for the new
		/// clip. It can also reset the face and eyes and jump to a normalized time. A clip that is
		/// missing, or a missing Animator, only logs a warning and changes nothing.
		/// </summary>
		public void ChangeAnimation(string clipName, bool force, bool blend, bool loop, bool isResetFace, float normalizedTime = -1f)
		{
			AnimationClip newClip = this.GetAnimationClip(Layer.Base, clipName);
			if (!this.IsValidChangeAnimation(newClip, clipName))
			{
				return;
			}

			// Flips the index between 0 and 1, for example 1 to 0. The new clip therefore never
			// overwrites the slot that is currently playing.
			this.currentBaseClipIndex = 1 - this.currentBaseClipIndex;
			this.isForce = force;
			this.isBlend = blend;

			this.ChangeAnimation(Layer.Base, newClip, loop);
			this.animator.SetInteger("ClipIndex", this.currentBaseClipIndex);
			this.animator.SetBool("IsForce", this.isForce);
			this.animator.SetBool("IsBlend", this.isBlend);

			if (this.attachmentChanger)
			{
				this.attachmentChanger.VisibleAttachmentsByAnimation(clipName);
			}

			if (this.springRatioChanger)
			{
				this.springRatioChanger.SetDynamicRatioByAnimation(clipName);
			}

			if (this.eventTextureChanger) {
				this.eventTextureChanger.ChangeTexturesByAnimation(clipName);
			}

			if (this.lookAtIKParamSetter) {
				this.lookAtIKParamSetter.LookAtIKWeightByAnimation(clipName);
			}

			if (isResetFace)
			{
				// The face goes back to the first face clip and the eyes to the first eye clip.
				if (this.FaceAnimations.Length > 0)
				{
					this.ChangeFace(this.FaceAnimations[0].name);
				}

				// 食べるアニメーションは表情を持っているためスキップさせます.
				var index = clipName.IndexOf("@Eat01");
				if (index < 0 && this.EyeAnimations.Length > 0)
				{
					this.ChangeEye(this.EyeAnimations[0].name);
				}
			}

			// The default of -1 leaves playback to the Animator. Any other value restarts the new
			// slot's state at that time, for example 0.5 for halfway.
			if (normalizedTime != -1f) {
				this.animator.Play(this.GetOverrideClipName(Layer.Base), 0, normalizedTime);
			}

			this.currentBaseClipName = clipName;
			// Cleared after any face reset, so the next ChangeFace with the same name is not
			// skipped as a duplicate.
			this.currentFaceClipName = string.Empty;
		}

		public void ChangeAnimation(string clipName, bool isResetFace)
		{
			this.ChangeAnimation(clipName, false, false, true, isResetFace);
		}

		/// <summary>
		/// The given text is matched as a substring against face clip names, and the first match is
		/// used. The duplicate check compares the requested text, not the resolved clip name.
		/// </summary>
		public void ChangeFace(string clipName)
		{
			var faceClipName = this.ToClipName(Layer.Face, clipName);
			AnimationClip newClip = this.GetAnimationClip(Layer.Face, faceClipName);
			if (!this.IsValidChangeAnimation(newClip, clipName))
			{
				return;
			}

			if (this.currentFaceClipName == clipName)
			{
				return;
			}

			var faceClipNameWithoutIndexStr = faceClipName;
			
			// A name ending in "On" also loads its "Off" counterpart, and the reverse holds too.
			// For example, "SmileOn" loads "SmileOff" into "EventFaceClipOff" and "SmileOn" into
			// "EventFaceClipOn". Only the suffix is swapped.
			if (faceClipNameWithoutIndexStr.EndsWith("On"))
			{
				AnimationClip offClip = this.GetAnimationClip(Layer.Face, faceClipNameWithoutIndexStr.Substring(0, faceClipNameWithoutIndexStr.Length - 2) + "Off");
				this.ChangeAnimationFace(newClip, offClip, true);
			}
			else if (faceClipNameWithoutIndexStr.EndsWith("Off"))
			{
				AnimationClip onClip = this.GetAnimationClip(Layer.Face, faceClipNameWithoutIndexStr.Substring(0, faceClipNameWithoutIndexStr.Length - 3) + "On");
				this.ChangeAnimationFace(onClip, newClip, true);
			}
			else
			{
				this.ChangeAnimation(Layer.Face, newClip, true);
			}

			this.currentFaceClipName = clipName;
		}

		/// <summary>
		/// Eye clips are already in their override slots from Start, so only the EyeClipIndex
		/// parameter changes here. A name that matches no eye clip picks index 0.
		/// </summary>
		public void ChangeEye(string clipName)
		{
			var eyeClipName = this.ToClipName(Layer.Eye, clipName);
			var index = 0;
			for (int loopIndex = 0; loopIndex < this.EyeAnimations.Length; loopIndex++)
			{
				if (this.EyeAnimations[loopIndex].name == eyeClipName)
				{
					index = loopIndex;
					break;
				}
			}

			this.animator.SetInteger("EyeClipIndex", index);
		}

		public void ChangeEmotion(string clipName)
		{
			this.ChangeFace(clipName);
			this.ChangeEye(clipName);
		}

		public void StartLipSyncOnce()
		{
			this.StartCoroutine(this.LipSyncOnce());
		}

		/// <summary>
		/// Every interval, flips the mouth parameter while lip sync is enabled, auto mode is on and
		/// no single flap is running. The wait uses real time, so Time.timeScale does not affect
		/// it.
		/// </summary>
		private IEnumerator AutoLipSync()
		{
			// The interval is read once here, so a new AutoLipSyncInterval only applies after the
			// routine is restarted in OnEnable.
			WaitForSecondsRealtime wait = new WaitForSecondsRealtime(this.autoLipSyncInterval);
			while (true)
			{
				if (this.isEnableLipSync && this.isAutoLipSync && !this.isLipSyncOnce)
				{
					this.lipSyncValue = !this.lipSyncValue;
					this.animator.SetBool("LipSyncValue", this.lipSyncValue);
				}

				yield return wait;
			}
		}

		/// <summary>
		/// Opens the mouth for one interval and keeps it closed for another. isLipSyncOnce pauses
		/// the auto toggling and makes overlapping calls return at once.
		/// </summary>
		private IEnumerator LipSyncOnce()
		{
			if (!this.isEnableLipSync || this.isLipSyncOnce)
			{
				yield break;
			}

			this.isLipSyncOnce = true;

			this.lipSyncValue = true;
			this.animator.SetBool("LipSyncValue", this.lipSyncValue);

			WaitForSecondsRealtime wait = new WaitForSecondsRealtime(this.autoLipSyncInterval);
			yield return wait;

			this.lipSyncValue = false;
			this.animator.SetBool("LipSyncValue", this.lipSyncValue);

			yield return wait;

			this.isLipSyncOnce = false;
			yield break;
		}

		/// <summary>
		/// Fades the parent's shader alpha to zero, holds it there, swaps the base clip, and can
		/// reset the springs before fading back in. The swap uses force on, blend off, loop off and
		/// no set normalized time.
		/// </summary>
		private IEnumerator ChangeAnimationFadeAlphaProc(string clipName, bool isResetFace, float fadeOutTime, float fadeTime, float fadeInTime, bool isResetSpring)
		{
			if (this.isRunningChangeAnimationProc)
			{
				yield break;
			}
			this.isRunningChangeAnimationProc = true;

			var localShaderScript = this.transform.parent.GetComponent<RaldaVo.LocalShaderScript>();
			var mobParts = this.GetComponent<MobPartsParam>();
			// With no shader script on the parent, or with a MobPartsParam present, the clip is
			// swapped at once with no fade, and the shared flags are cleared.
			if (localShaderScript == null || mobParts)
			{
				this.ChangeAnimation(clipName, true, false, false, isResetFace);
				this.isRunningChangeAnimationProc = false;
				this.isRunningChangeAnimationProcStop = false;
				this.changeAnimationFadeAlphaProc = null;
				yield break;
			}

			// 透過する
			float waitTime = fadeOutTime;
			// Alpha falls linearly with time left. For example, with fadeOutTime 0.5, alpha is 0.5
			// after 0.25 s. A time of zero or less skips the loop, so the division is never by
			// zero. The stop flag ends this loop and every later wait early.
			while (waitTime > 0f && !this.isRunningChangeAnimationProcStop)
			{
				localShaderScript.fadeAlpha = waitTime / fadeOutTime;
				waitTime -= Time.deltaTime;
				yield return null;
			}
			
			localShaderScript.fadeAlpha = 0;

			// 完全に透過している時間
			waitTime = fadeTime;
			while (waitTime > 0f && !this.isRunningChangeAnimationProcStop)
			{
				waitTime -= Time.deltaTime;
				yield return null;
			}

			// アニメーション切替
			this.ChangeAnimation(clipName, true, false, false, isResetFace);

			if (isResetSpring)
			{
				this.ResetSpringManager();
			}

			// 描画する
			waitTime = fadeInTime;
			// Alpha rises as 1 minus the remaining fraction. With fadeInTime 1, alpha is 0.25
			// after 0.25 s.
			while (waitTime > 0f && !this.isRunningChangeAnimationProcStop)
			{
				localShaderScript.fadeAlpha = 1f - (waitTime / fadeInTime);
				waitTime -= Time.deltaTime;
				yield return null;
			}

			// The final values are set outright, because the loops stop on the last frame before
			// time runs out and may also be cut short.
			localShaderScript.fadeAlpha = 1;
			this.isRunningChangeAnimationProc = false;
			this.isRunningChangeAnimationProcStop = false;
			this.changeAnimationFadeAlphaProc = null;
			yield break;
		}

		public void ChangeMesh(string meshName)
		{
			if (string.IsNullOrEmpty(meshName))
			{
				return;
			}

			this.meshActiveChanger.ChangeMesh(meshName);
		}

		public void VisibleMesh(string meshName)
		{
			if (string.IsNullOrEmpty(meshName))
			{
				return;
			}

			this.meshActiveChanger.SetVisibleMesh(meshName, true);
		}

		public void InvisibleMesh(string meshName)
		{
			if (string.IsNullOrEmpty(meshName))
			{
				return;
			}

			this.meshActiveChanger.SetVisibleMesh(meshName, false);
		}

		/// <summary>
		/// Hides the named mesh and shows the attachments. InvisibleAttachment does the opposite.
		/// </summary>
		public void VisibleAttachment(string meshName)
		{
			this.InvisibleMesh(meshName);
			if (this.attachmentChanger)
			{
				this.attachmentChanger.SetVisibleAttachment(true);
			}
		}

		public void InvisibleAttachment(string meshName)
		{
			if (this.attachmentChanger)
			{
				this.attachmentChanger.SetVisibleAttachment(false);
			}

			this.VisibleMesh(meshName);
		}

		public void ChangeAnimationSpeed(float speed)
		{
			this.animator.SetFloat("Speed", speed);
		}

		public void ResetSpringManager()
		{
			if (this.springManager)
			{
				this.springManager.ResetSpring();
			}
		}

		/// <summary>
		/// The order matters. The first ChangeAnimation needs the Animator, the child changers and
		/// the override controller. Flipping the index to 1 here makes the first clip go into slot
		/// 0.
		/// </summary>
		void Start()
		{
			if (this.animator == null)
			{
				this.SetAnimator(this.GetComponent<Animator>());
			}

			this.currentBaseClipIndex = 1 - this.currentBaseClipIndex;
			this.meshActiveChanger = new MeshActiveChanger();
			this.meshActiveChanger.SetupMeshActives(this.gameObject);
			this.attachmentChanger = this.GetComponentInChildren<AttachmentChanger>();
			this.springRatioChanger = this.GetComponentInChildren<SpringRatioChanger>();
			this.springManager = this.GetComponentInChildren<SpringManager>();
			this.eventTextureChanger = this.GetComponentInChildren<EventTextureChanger>();
			this.lookAtIKParamSetter = this.GetComponentInChildren<LookAtIKParamSetter>();

			if (this.overrideController == null)
			{
				// The new controller wraps the Animator's current controller and takes its place.
				// It is owned here and destroyed in OnDestroy.
				this.overrideController = new AnimatorOverrideController();
				this.overrideController.runtimeAnimatorController = this.animator.runtimeAnimatorController;
				this.animator.runtimeAnimatorController = this.overrideController;
				this.isEnableDestroyOverrideController = true;
			}

			if (this.BaseAnimations.Length > 0)
			{
				this.ChangeAnimation(this.BaseAnimations[0].name, true);
			}

			for (int cuurentIndex = 0; cuurentIndex < this.EyeAnimations.Length; cuurentIndex++)
			{
				// Gives each eye clip its own slot by array index, so "EventEyeClip0",
				// "EventEyeClip1" and so on line up with EyeClipIndex.
				var overrideClipName = string.Format("EventEyeClip{0:d1}", cuurentIndex);
				this.overrideController[overrideClipName] = this.EyeAnimations[cuurentIndex];
			}
		}

		private void OnDestroy()
		{
			// The controller is detached from the Animator first. It is destroyed only when Start
			// created it.
			if (this.overrideController)
			{
				if (this.animator)
				{
					this.animator.runtimeAnimatorController = null;
				}

				if (this.isEnableDestroyOverrideController)
				{
					GameObject.DestroyImmediate(this.overrideController);
					this.overrideController = null;
				}
			}
		}

		private void Update()
		{
			// 会話シーケンスが切り替わった場合のアニメーション更新処理を制御.
			if (this.animator)
			{
				if (this.animator.cullingMode != AnimatorCullingMode.AlwaysAnimate)
				{
					if (ConversationSequencer.IsStoryConversation)
					{
						this.animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
					}
				}
				else
				{
					if (!ConversationSequencer.IsStoryConversation)
					{
						this.animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
					}
				}
			}
		}

		private void OnEnable()
		{
			if (this.autoLipSyncRoutine == null)
			{
				this.autoLipSyncRoutine = this.AutoLipSync();
				this.StartCoroutine(this.autoLipSyncRoutine);
			}

			// If a fade was started and has not finished, the same enumerator is started again, so
			// it continues from its last yield.
			if (this.changeAnimationFadeAlphaProc != null)
			{
				this.StartCoroutine(this.changeAnimationFadeAlphaProc);
			}
		}

		private void OnDisable()
		{
			// The auto lip sync routine is stopped and forgotten, so OnEnable starts a fresh one
			// that reads the current interval.
			if (this.autoLipSyncRoutine != null)
			{
				this.StopCoroutine(this.autoLipSyncRoutine);
				this.autoLipSyncRoutine = null;
			}

			this.isLipSyncOnce = false;

			if (this.animator)
			{
				if (this.animator.cullingMode != AnimatorCullingMode.CullUpdateTransforms)
				{
					this.animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
				}
			}
		}

		/// <summary>
		/// Returns the first face or eye clip name that contains the given text. It returns an
		/// empty string for the base layer or when nothing matches.
		/// </summary>
		private string ToClipName(Layer layer, string clipName)
		{
			AnimationClip[] clips = null;
			switch (layer)
			{
				case Layer.Face: clips = this.FaceAnimations; break;
				case Layer.Eye: clips = this.EyeAnimations; break;
			}

			if (clips != null)
			{
				foreach (var clip in clips)
				{
					if (clip.name.Contains(clipName))
					{
						return clip.name;
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Looks for an exact name match and skips null entries. The default branch covers the eye
		/// layer.
		/// </summary>
		private AnimationClip GetAnimationClip(Layer layer, string clipName)
		{
			AnimationClip[] clips = null;
			switch (layer)
			{
				case Layer.Base: clips = this.BaseAnimations; break;
				case Layer.Face: clips = this.FaceAnimations; break;
				default: clips = this.EyeAnimations; break;
			}

			foreach (var clip in clips)
			{
				if (clip == null)
				{
					continue;
				}

				if (clip.name == clipName)
				{
					return clip;
				}
			}

			return null;
		}

		private string GetOverrideClipName(Layer layer)
		{
			switch (layer)
			{
				case Layer.Base: return this.baseClipName + this.currentBaseClipIndex;
				case Layer.Face: return this.faceClipName;
				default: return string.Empty;
			}
		}

		private bool IsValidChangeAnimation(AnimationClip clip, string clipName)
		{
			if (this.animator == null)
			{
				Debug.LogWarningFormat("{0}: animator is null.", this.name);
				return false;
			}

			if (clip == null)
			{
				Debug.LogWarningFormat("{0}: clip('{1}') is null.", this.name, clipName);
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Writes the clip into the layer's override slot while keeping the Animator's state.
		/// </summary>
		private void ChangeAnimation(Layer layer, AnimationClip clip, bool loop)
		{
			if (!this.IsValidChangeAnimation(clip, string.Empty))
			{
				return;
			}

			AnimatorStateInfo[] layerInfo;
			object[] parameters;
			float[] layerWeight;

			// Assigning a clip to the override controller can reset the Animator. State,
			// parameters and layer weights are therefore saved first, restored after an Update(0),
			// and settled with a second Update(0).
			this.SaveAnimationParam(out layerInfo, out parameters, out layerWeight);
			this.overrideController[this.GetOverrideClipName(layer)] = clip;
			this.animator.Update(0);
			this.RestoreAnimationParam(layerInfo, parameters, layerWeight);
			this.animator.Update(0);
		}

		/// <summary>
		/// Fills the "On" and "Off" face slots, skipping a null side. It returns only when both
		/// sides are null.
		/// </summary>
		private void ChangeAnimationFace(AnimationClip clipOn, AnimationClip clipOff, bool loop)
		{
			if (clipOn == null && clipOff == null)
			{
				return;
			}

			AnimatorStateInfo[] layerInfo;
			object[] parameters;
			float[] layerWeight;

			this.SaveAnimationParam(out layerInfo, out parameters, out layerWeight);

			if (clipOn)
			{
				this.overrideController[this.GetOverrideClipName(Layer.Face) + "On"] = clipOn;
			}

			if (clipOff)
			{
				this.overrideController[this.GetOverrideClipName(Layer.Face) + "Off"] = clipOff;
			}

			this.animator.Update(0);
			this.RestoreAnimationParam(layerInfo, parameters, layerWeight);
			this.animator.Update(0);
		}

		/// <summary>
		/// Stores, for each layer, the current state and normalized time, and, for each parameter
		/// by index, its value boxed by type, together with every layer weight.
		/// RestoreAnimationParam reads these back with the same indices.
		/// </summary>
		private void SaveAnimationParam(out AnimatorStateInfo[] layerInfo, out object[] parameters, out float[] layerWeight)
		{
			layerInfo = new AnimatorStateInfo[this.animator.layerCount];
			for (int layerIndex = 0; layerIndex < this.animator.layerCount; ++layerIndex)
			{
				layerInfo[layerIndex] = this.animator.GetCurrentAnimatorStateInfo(layerIndex);
			}

			parameters = new object[this.animator.parameters.Length];
			for (int paramIndex = 0; paramIndex < parameters.Length; ++paramIndex)
			{
				var param = this.animator.GetParameter(paramIndex);
				if (param.type == AnimatorControllerParameterType.Bool)
				{
					parameters[paramIndex] = this.animator.GetBool(param.nameHash);
				}
				else if (param.type == AnimatorControllerParameterType.Float)
				{
					parameters[paramIndex] = this.animator.GetFloat(param.nameHash);
				}
				else if (param.type == AnimatorControllerParameterType.Int)
				{
					parameters[paramIndex] = this.animator.GetInteger(param.nameHash);
				}
				else if (param.type == AnimatorControllerParameterType.Trigger)
				{
					// Triggers are read and written back through GetBool and SetBool.
					parameters[paramIndex] = this.animator.GetBool(param.nameHash);
				}
			}

			layerWeight = new float[this.animator.layerCount];
			for (int layerIndex = 0; layerIndex < this.animator.layerCount; ++layerIndex)
			{
				layerWeight[layerIndex] = this.animator.GetLayerWeight(layerIndex);
			}
		}

		private void RestoreAnimationParam(AnimatorStateInfo[] layerInfo, object[] parameters, float[] layerWeight)
		{
			for (int layerIndex = 0; layerIndex < this.animator.layerCount; ++layerIndex)
			{
				// Each layer restarts its saved state at the saved normalized time, so the clip
				// swap does not restart playback.
				this.animator.Play(layerInfo[layerIndex].fullPathHash, layerIndex, layerInfo[layerIndex].normalizedTime);
			}

			for (int paramIndex = 0; paramIndex < parameters.Length; ++paramIndex)
			{ 
				var param = this.animator.GetParameter(paramIndex);
				if (param.type == AnimatorControllerParameterType.Bool)
				{
					this.animator.SetBool(param.nameHash, (bool)parameters[paramIndex]);
				}
				else if (param.type == AnimatorControllerParameterType.Float)
				{
					this.animator.SetFloat(param.nameHash, (float)parameters[paramIndex]);
				}
				else if (param.type == AnimatorControllerParameterType.Int)
				{
					this.animator.SetInteger(param.nameHash, (int)parameters[paramIndex]);
				}
				else if (param.type == AnimatorControllerParameterType.Trigger)
				{
					this.animator.SetBool(param.nameHash, (bool)parameters[paramIndex]);
				}
			}

			for (int layerIndex = 0; layerIndex < this.animator.layerCount; ++layerIndex)
			{
				this.animator.SetLayerWeight(layerIndex, layerWeight[layerIndex]);
			}
		}
		
		/// <summary>
		/// Only the first attachment whose name matches exactly is changed. An unknown name changes
		/// nothing.
		/// </summary>
		public void SetVisibleAttachment(string attachmentName, bool visible)
		{
			if (this.attachmentChanger == null)
			{
				return;
			}

			for (int i = 0; i < this.attachmentChanger.Attachments.Length; i++)
			{
				if (this.attachmentChanger.Attachments[i].name == attachmentName)
				{
					this.attachmentChanger.SetVisibleAttachment(i, visible);
					break;
				}
			}
		}

		public float GetBaseAnimationClipLength(string clipName)
		{
			var clip = this.GetAnimationClip(Layer.Base, clipName);
			// An unknown clip gives 0 seconds rather than an error.
			return (clip == null) ? 0 : clip.length;
		}

		public bool IsRunningChangeAnimationProc
		{
			get {
				return this.isRunningChangeAnimationProc;
			}
		}

		public void RunningChangeAnimationProcStop()
		{
			// The stop flag is set only while a fade is running, so it cannot cut short a fade
			// that starts later.
			if (this.IsRunningChangeAnimationProc) {
				this.isRunningChangeAnimationProcStop = true;
			}
		}

		/// <summary>
		/// Sets alpha back to fully opaque under the same conditions the fade uses.
		/// </summary>
		public void ResetAlpha()
		{
			RaldaVo.LocalShaderScript localShaderScript = this.transform.parent.GetComponent<RaldaVo.LocalShaderScript>();
			MobPartsParam mobParts = this.GetComponent<MobPartsParam>();
			if (localShaderScript == null || mobParts)
			{
				return;
			}

			localShaderScript.fadeAlpha = 1f;
		}

		// private field.
		private Animator animator;
		private AnimatorOverrideController overrideController;

		/// <summary>
		/// Always 0 or 1 after Start. It selects the base override slot and is sent as ClipIndex.
		/// </summary>
		private int currentBaseClipIndex;
		private bool isForce;
		private bool isBlend;

		private bool isAutoLipSync;
		private bool isLipSyncOnce;
		private bool lipSyncValue;
		private IEnumerator autoLipSyncRoutine;

		private bool isRunningChangeAnimationProc;
		private bool isRunningChangeAnimationProcStop;

		private MeshActiveChanger meshActiveChanger;
		private AttachmentChanger attachmentChanger;
		private SpringRatioChanger springRatioChanger;
		private SpringManager springManager;
		private EventTextureChanger eventTextureChanger;
		private LookAtIKParamSetter lookAtIKParamSetter;
		/// <summary>
		/// Holds the pending fade coroutine. Non-null means a fade was started and has not
		/// finished, which both blocks new fades and lets OnEnable resume it.
		/// </summary>
		private IEnumerator changeAnimationFadeAlphaProc;
		/// <summary>
		/// True only for a controller created in Start.
		/// </summary>
		private bool isEnableDestroyOverrideController;

		private string currentBaseClipName = string.Empty;
		private string currentFaceClipName = string.Empty;
	}
}
