/*
 * Drives a previewed character through three animator layers. Awake runs Setup, which finds helper
 * components in children and adds an Animator that borrows a child avatar. Setup also builds an
 * override controller from the serialized base controller and fills one LayerParam per layer with
 * clip names. ChangeAnimation then either swaps a base clip into the ViewerBase slot or plays a
 * numbered face or eye state, and for base clips it also refreshes meshes, attachments, spring
 * ratios and textures. Update loops the base layer when repeat is set and applies its speed,
 * animation events go to the motion effect component, and two coroutines flip On/Off face clips
 * for lip sync.
 */
using System.Text;
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
    public class AnimationViewerCharacter : MonoBehaviour, ICharacterAnimationEventsReceiver
    {
        /// <summary>
        /// Values serve as animator layer indices and as indexes into layerParams; Num is the count
        /// used as a loop bound, not a layer.
        /// </summary>
        public enum Layer
        {
            Base,
            Face,
            Eye,

            Num
        }

        /// <summary>
        /// Per-layer playback state. Choosing a new clip resets repeat to false and speed to 1, and
        /// only the Base entry's repeat and speed are read, by Update.
        /// </summary>
        public class LayerParam
        {
            public int animationIndex = 0;
            public bool animationRepeat = false;
            public string[] animationNames = null;
            public float animationSpeed = 1f;
        }

        [SerializeField]
        RuntimeAnimatorController baseController = null;

        [SerializeField]
        AnimationList animationList = null;

        /// <summary>
        /// When an EventSceneAnimationChanger exists in children its list wins over the serialized
        /// one, so the base, face and eye clip properties all follow it.
        /// </summary>
        public AnimationList AnimationList
        {
            get
            {
                if (animationChanger) {
                    return animationChanger.AnimationList;
                }
                return animationList;
            }
        }

        [SerializeField]
        AttachmentList attachmentList = null;
        public AttachmentList AttachmentList {
            get { return attachmentList; }
        }

        public AnimationClip[] BaseAnimations
        {
            get
            {
                if (this.AnimationList != null) {
                    return this.AnimationList.baseAnimations;
                }
                return null;
            }
        }

        public AnimationClip[] FaceAnimations
        {
            get
            {
                if (this.AnimationList != null) {
                    return this.AnimationList.faceAnimations;
                }
                return null;
            }
        }

        public AnimationClip[] EyeAnimations
        {
            get
            {
                if (this.AnimationList != null) {
                    return this.AnimationList.eyeAnimations;
                }
                return null;
            }
        }

        /// <summary>
        /// True only after the animator is initialized and SetupController has built the override
        /// controller, which requires baseController to be assigned.
        /// </summary>
        public bool IsActiveAndEnabled {
            get {
                if (animator == null || !animator.isInitialized) {
                    return false;
                }

                if (overrideController == null) {
                    return false;
                }

                return isActiveAndEnabled;
            }
        }

        private Animator animator = null;
        private AnimatorOverrideController overrideController = null;
        /// <summary>
        /// Indexed by (int)Layer and rebuilt by every Setup call, which discards earlier indices,
        /// repeat flags and speeds.
        /// </summary>
        private LayerParam[] layerParams = null;
        private MeshActiveChanger meshActiveChanger = null;
        private EventSceneAnimationChanger animationChanger = null;
        private AttachmentChanger attachmentChanger = null;
        private SpringRatioChanger springRatioChanger = null;
        private EventTextureChanger eventTextureChanger = null;
        private EventCharacterMotionEffect eventCharacterMotionEffect = null;

        /// <summary>
        /// Reused by GetLayerInfo, which clears and refills this one buffer on each call.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Setup must come first because the coroutine runs up to its first yield immediately and
        /// reads layerParams.
        /// </summary>
        void Awake()
        {
            Setup();

            StartCoroutine(AutoLipSync());
        }

        void Start()
        {
        }

        void OnDisable()
        {
            isLipSyncOnce = false;
        }

        void Update()
        {
            Layer layer = Layer.Base;
            LayerParam param = GetLayerParam(layer);

            // Repeat is done by hand: once the value from GetTime passes the current base clip's
            // length, time goes back to zero, e.g. with a 2 s clip a reading of 2.03 restarts it
            // at 0.
            if (param.animationRepeat) {
                AnimatorClipInfo[] clipInfos = animator.GetCurrentAnimatorClipInfo((int)layer);
                if (clipInfos != null && clipInfos.Length > 0) {
                    AnimationClip clip = clipInfos[0].clip;
                    if (animator.GetTime() > clip.length) {
                        animator.SetTime(0.0f);
                    }
                }
            }

            // The base layer's speed is applied to the whole Animator, so face and eye layers play
            // at the same rate.
            animator.speed = param.animationSpeed;
        }

        #region AnimationEvents

        /// <summary>
        /// Each event handler forwards to the EventCharacterMotionEffect found in children and does
        /// nothing when there is none.
        /// </summary>
        public void MotionEffectEvents(string type)
        {
            if(eventCharacterMotionEffect) {
                eventCharacterMotionEffect.MotionEffectEvents(type);
            }
        }

        public void PlaySEEvents(string name)
        {
            if (eventCharacterMotionEffect) {
                eventCharacterMotionEffect.PlaySEEvents(name);
            }
        }

        public void PlayRandomVersionSEEvents(string name)
        {
            if (eventCharacterMotionEffect) {
                eventCharacterMotionEffect.PlayRandomVersionSEEvents(name);
            }
        }

        public void PlayOneByOneSEEvents(string name)
        {
            if (eventCharacterMotionEffect) {
                eventCharacterMotionEffect.PlayOneByOneSEEvents(name);
            }
        }

        /// <summary>
        /// Each call starts a coroutine, but LipSyncOnce exits at once while a previous run is
        /// still in progress.
        /// </summary>
        public void StartLipSyncOnce()
        {
            StartCoroutine(LipSyncOnce());
        }

        public void DragonAttackEvent(string type)
        {
        }

        public void DragonDiveActionEvent(string param)
        {
        }

        #endregion

        /// <summary>
        /// Selects index 0 on every layer; a layer with no clips is left untouched because
        /// ChangeAnimation rejects the index.
        /// </summary>
        public void ResetAnimations()
        {
            for (int i = 0; i < (int)Layer.Num; ++i) {
                ChangeAnimation((Layer)i, 0);
            }
        }

        public void ChangeAnimation(Layer layer, int index)
        {
            LayerParam param = GetLayerParam(layer);

            string[] names = param.animationNames;
            // Out-of-range indexes are ignored, leaving the previous clip and settings in place;
            // with three names, index 3 returns here.
            if (names.Length == 0 || index < 0 || names.Length <= index) {
                return;
            }

            param.animationIndex = index;
            param.animationRepeat = false;
            param.animationSpeed = 1f;

            // Base clips are swapped into the single ViewerBase slot of the override controller,
            // while face and eye play prebuilt numbered states.
            if (layer == Layer.Base) {
                SetOverrideClip("ViewerBase", BaseAnimations[index]);

                // Only the stored face and eye indices go back to 0; their animator states keep
                // playing until changed.
                GetLayerParam(Layer.Face).animationIndex = 0;
                GetLayerParam(Layer.Eye).animationIndex = 0;

                // Meshes are reset unless the attachment changer reports manual visibility, so a
                // manual attachment choice survives a base clip change.
                bool isMeshReset = true;
                if (attachmentChanger) {
                    isMeshReset = !attachmentChanger.IsManualVisible;
                }

                if (isMeshReset) {
                    meshActiveChanger.ResetMeshActives();
                }

                string animationName = BaseAnimations[index].name;
                if (attachmentChanger) {
                    attachmentChanger.VisibleAttachmentsByAnimation(animationName);
                }

                if (springRatioChanger) {
                    springRatioChanger.SetDynamicRatioByAnimation(animationName);
                }

                if (eventTextureChanger) {
                    eventTextureChanger.ChangeTexturesByAnimation(animationName);
                }
            }
            else {
                // The state name joins the layer name with a two-digit index, e.g. Face with index
                // 3 gives ViewerFace03, matching the slots filled in SetupController.
                string stateName = string.Format("Viewer{0}{1:d2}", layer, index);
                animator.Play(stateName, (int)layer);
            }
        }

        public LayerParam GetLayerParam(Layer layer)
        {
            return layerParams[(int)layer];
        }

        /// <summary>
        /// Time comes from the animator, while duration and speed come from the given layer's
        /// current state, formatted as three newline-ended lines.
        /// </summary>
        public string GetLayerInfo(Layer layer)
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo((int)layer);

            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("time: {0:f3}\n", animator.GetTime());
            stringBuilder.AppendFormat("duration: {0:f3}\n", info.length);
            stringBuilder.AppendFormat("speed: {0:f2}\n", info.speed);

            return stringBuilder.ToString();
        }

        public void ChangeFace(string clipName)
        {
            ChangeAnimation(Layer.Face, clipName);
        }

        public void ChangeEye(string clipName)
        {
            ChangeAnimation(Layer.Eye, clipName);
        }

        public void ChangeEmotion(string clipName)
        {
            ChangeAnimation(Layer.Face, clipName);
            ChangeAnimation(Layer.Eye, clipName);
        }

        public void ChangeMesh(string meshName)
        {
            if (string.IsNullOrEmpty(meshName)) {
                return;
            }

            meshActiveChanger.ChangeMesh(meshName);
        }

        public void VisibleMesh(string meshName)
        {
            if (string.IsNullOrEmpty(meshName)) {
                return;
            }

            meshActiveChanger.SetVisibleMesh(meshName, true);
        }

        public void InvisibleMesh(string meshName)
        {
            if (string.IsNullOrEmpty(meshName)) {
                return;
            }

            meshActiveChanger.SetVisibleMesh(meshName, false);
        }

        /// <summary>
        /// Showing an attachment hides the named mesh first; InvisibleAttachment does the reverse
        /// in mirrored order.
        /// </summary>
        public void VisibleAttachment(string meshName)
        {
            InvisibleMesh(meshName);

            if (attachmentChanger) {
                attachmentChanger.SetVisibleAttachment(true);
            }
        }

        public void InvisibleAttachment(string meshName)
        {
            if (attachmentChanger) {
                attachmentChanger.SetVisibleAttachment(false);
            }

            VisibleMesh(meshName);
        }

        public AttachmentChanger GetAttachmentChanger()
        {
            return attachmentChanger;
        }

        #region Private Methods

        /// <summary>
        /// Rebuilds everything and starts every layer from clip 0; the existing animator is reused
        /// because SetupAnimator only adds one when the field is null.
        /// </summary>
        public void ReSetup()
        {
            Setup();

            ResetAnimations();
        }

        void Setup()
        {
            ResolveComponents();
            SetupAnimator();
            SetupController();

            meshActiveChanger = new MeshActiveChanger();
            meshActiveChanger.SetupMeshActives(gameObject);

            // Order must match the Layer enum, since position i becomes layer i's name list.
            AnimationClip[][] animations = new AnimationClip[][] { BaseAnimations, FaceAnimations, EyeAnimations };

            layerParams = new LayerParam[(int)Layer.Num];
            for (int i = 0; i < (int)Layer.Num; ++i) {
                layerParams[i] = new LayerParam();
                layerParams[i].animationNames = CreateAnimationNames(animations[i]);
            }
        }
        /// <summary>
        /// Copies each clip's name in order, so a name's index equals its clip's index in the
        /// animation list.
        /// </summary>
        string[] CreateAnimationNames(AnimationClip[] clips)
        {
            string[] names = new string[clips.Length];

            for (int i = 0; i < names.Length; ++i) {
                names[i] = clips[i].name;
            }
            return names;
        }

        void ResolveComponents()
        {
            // The changer is disabled as soon as it is found, but its AnimationList is still used
            // through the AnimationList property.
            animationChanger = GetComponentInChildren<EventSceneAnimationChanger>();
            if (animationChanger) {
                animationChanger.enabled = false;
            }

            attachmentChanger = GetComponentInChildren<AttachmentChanger>();

            springRatioChanger = GetComponentInChildren<SpringRatioChanger>();

            eventTextureChanger = GetComponentInChildren<EventTextureChanger>();

            eventCharacterMotionEffect = GetComponentInChildren<EventCharacterMotionEffect>();
        }

        void SetupAnimator()
        {
            if (animator == null) {
                animator = gameObject.AddComponent<Animator>();
                animator.applyRootMotion = false;
            }

            // GetComponentsInChildren also returns the added animator, hence the skip; the first
            // other animator with an avatar lends it and is disabled so only one animator drives
            // the model.
            var animators = GetComponentsInChildren<Animator>();
            foreach (var srcAnimator in animators) {
                if (animator == srcAnimator) {
                    continue;
                }

                if (srcAnimator.avatar != null) {
                    animator.avatar = srcAnimator.avatar;
                    srcAnimator.enabled = false;
                    break;
                }
            }
        }

        void SetupController()
        {
            // Without baseController no override controller is made and IsActiveAndEnabled stays
            // false.
            if (baseController) {
                overrideController = new AnimatorOverrideController();
                overrideController.runtimeAnimatorController = baseController;

                // Every face and eye clip is bound to its numbered slot once here, so later face
                // and eye changes only need animator.Play.
                for (int i = 0; i < FaceAnimations.Length; ++i) {
                    string name = string.Format("ViewerFace{0:d2}", i);
                    SetOverrideClip(name, FaceAnimations[i]);
                }

                for (int i = 0; i < EyeAnimations.Length; ++i) {
                    string name = string.Format("ViewerEye{0:d2}", i);
                    SetOverrideClip(name, EyeAnimations[i]);
                }

                animator.runtimeAnimatorController = overrideController;
            }
        }

        /// <summary>
        /// Replaces the override of the first pair whose original clip has the given name, then
        /// assigns the whole pair array back; a name matching no pair changes nothing.
        /// </summary>
        void SetOverrideClip(string originalClipName, AnimationClip clip)
        {
            var pairs = overrideController.clips;

            for (int i = 0; i < pairs.Length; ++i) {
                var clipName = pairs[i].originalClip.name;

                if (clipName == originalClipName) {
                    pairs[i].overrideClip = clip;
                    break;
                }
            }

            overrideController.clips = pairs;
        }

        /// <summary>
        /// Picks the clip whose name equals the text, else the first clip whose name contains it,
        /// so Smile matches SmileOn if that comes first; no match changes nothing.
        /// </summary>
        void ChangeAnimation(Layer layer, string name)
        {
            LayerParam param = GetLayerParam(layer);

            string[] names = param.animationNames;
            for (int i = 0; i < names.Length; ++i) {
                if (names[i] == name) {
                    ChangeAnimation(layer, i);
                    return;
                }
            }
            for (int i = 0; i < names.Length; ++i) {
                if (names[i].Contains(name)) {
                    ChangeAnimation(layer, i);
                    break;
                }
            }
        }

        #endregion

        #region LipSync

        /// <summary>
        /// Enables the endless toggling in AutoLipSync; the one-shot path ignores it.
        /// </summary>
        [SerializeField]
        bool isAutoLipSync = false;

        /// <summary>
        /// Seconds between toggles, shared by auto and one-shot lip sync.
        /// </summary>
        [SerializeField]
        float autoLipSyncInterval = 0.5f;

        /// <summary>
        /// Guards LipSyncOnce so overlapping calls do not interleave opening and closing.
        /// </summary>
        bool isLipSyncOnce = false;

        /// <summary>
        /// Every interval, flips the current face clip between its On and Off variant by suffix and
        /// looks it up by substring; a name ending in neither is reapplied unchanged.
        /// </summary>
        IEnumerator AutoLipSync()
        {
            while (true) {
                if (isAutoLipSync && GetLayerParam(Layer.Face).animationNames.Length > 0) {
                    LayerParam param = GetLayerParam(Layer.Face);
                    string name = param.animationNames[param.animationIndex];
                    if (name.EndsWith("On")) {
                        name = name.Substring(0, name.Length - 2) + "Off";
                    }
                    else if (name.EndsWith("Off")) {
                        name = name.Substring(0, name.Length - 3) + "On";
                    }
                    ChangeFace(name);
                }

                yield return new WaitForSeconds(autoLipSyncInterval);
            }
        }

        /// <summary>
        /// Opens the mouth, waits one interval, closes it, then waits another before allowing the
        /// next run, so one call lasts two intervals, 1 s with the default 0.5.
        /// </summary>
        IEnumerator LipSyncOnce()
        {
            if (isLipSyncOnce) {
                yield break;
            }

            LayerParam param = GetLayerParam(Layer.Face);
            if (param.animationNames.IsNullOrEmpty()) {
                yield break;
            }

            string name = param.animationNames[param.animationIndex];
            isLipSyncOnce = true;

            // A name already ending in On is kept, so the closing step still finds an On suffix to
            // turn into Off.
            if (name.EndsWith("Off")) {
                name = name.Substring(0, name.Length - 3) + "On";
            }

            ChangeFace(name);

            yield return new WaitForSeconds(autoLipSyncInterval);

            if (name.EndsWith("On")) {
                name = name.Substring(0, name.Length - 2) + "Off";
            }

            ChangeFace(name);

            yield return new WaitForSeconds(autoLipSyncInterval);

            isLipSyncOnce = false;
        }

        #endregion
    }
}
