/*
 * Drives a character's Animator through scripted event animations and reports when each requested
 * animation has finished. Setup binds the helper to a character and caches its components and
 * parameter hashes. EventStart and EventEnd bracket an event by switching the IsEvent flag, player
 * control and the animator update mode. ChangeAnimation records a pending name, and Update, which
 * the owner must call every frame, reports it through OnAnimationFinished once the clip has played
 * out. The serve methods blend the Serve parameter in a coroutine and report completion through
 * the same event.
 */
using UnityEngine;
using System.Collections;
using RootMotion.FinalIK;


namespace BRIMELIN
{
    public class EventAnimationHelper
    {
        /// <summary>
        /// Raised with an animation name when Update sees it finish, when an earlier animation was
        /// replaced before finishing, when no animator exists to time it, and with "Serve" when a
        /// serve blend completes.
        /// </summary>
        public event OnFinishedCallback OnAnimationFinished;
        /// <summary>
        /// Name of the animation being waited on; empty means nothing is pending.
        /// </summary>
        string currentName = string.Empty;
        /// <summary>
        /// An animation replaced by ChangeAnimation before it was reported; Update reports it first
        /// on its next run.
        /// </summary>
        string previousName = string.Empty;
        /// <summary>
        /// When true, EventStart and EventEnd take input away from the player controller and give
        /// it back.
        /// </summary>
        bool isAutoDisablePlayerController = true;
        /// <summary>
        /// When true, EventStart and EventEnd set the IsEvent animator parameter.
        /// </summary>
        bool isEnableEventFlgControl = true;


        public GameObject Character { get; private set; }
        public bool IsAutoDisablePlayerController
        {
            get { return this.isAutoDisablePlayerController; }
            set { this.isAutoDisablePlayerController = value; }
        }
        public bool IsEnableEventFlgControl
        {
            get { return this.isEnableEventFlgControl; }
            set { this.isEnableEventFlgControl = value; }
        }
        // Animation中に設定する(Pauseなどの影響を受けないようにする)
        public bool UpdateDuringPause
        {
            get { return this.updateDuringPause; }
            set { this.updateDuringPause = value; }
        }
        public bool IsGrounded
        {
            // A character without CharacterMovement counts as grounded.
            get { return (this.characterMovement != null) ? this.characterMovement.IsGrounded : true; }
        }
        public CharacterMovement CharacterMovement
        {
            get { return (this.characterMovement != null) ? this.characterMovement : null; }
        }


        PlayerController playerController;
        CharacterMovement characterMovement;
        Animator animator;
        EventSceneAnimationChanger animationChanger;
        AttachmentChanger attachmentChanger;
        int isEventId = 0;
        int isForceId = 0;
        int isBlendId = 0;
        bool updateDuringPause = false;

        /// <summary>
        /// True when layer 0 is in neither EventBaseClip0 nor EventBaseClip1; EventStart uses this
        /// to decide whether the changer's clip index is reset.
        /// </summary>
        public bool IsResetClipIndex()
        {
            var current = this.animator.GetCurrentAnimatorStateInfo(0);
            if (!current.IsName("EventBaseClip0") &&
                !this.animator.GetCurrentAnimatorStateInfo(0).IsName("EventBaseClip1"))
            {
                return true;
            }
            return false;
        }

        public bool IsInTransition()
        {
            return this.animator.IsInTransition(0);
        }


        public void Setup()
        {
            // Falls back to the object tagged Player.
            Setup(GameObject.FindGameObjectWithTag("Player"));
        }
        public void Setup(GameObject character)
        {
            // With no character nothing is cached, so EventStart and EventEnd later log that the
            // animator is null and return.
            if (character == null)
            {
                Debug.LogError("character is null");
                return;
            }

            this.Character = character;
            this.playerController = this.Character.GetComponent<PlayerController>();
            this.characterMovement = this.Character.GetComponent<CharacterMovement>();
            this.animator = this.Character.GetComponent<Animator>();
            // A missing animator or changer is only logged; setup continues so the remaining
            // components and hashes are still cached.
            if (this.animator == null)
            {
                Debug.LogError(string.Format("EventAnimationHelper animator == null {0}", this.Character.name));
            }
            this.animationChanger = this.Character.GetComponentInChildren<EventSceneAnimationChanger>();
            if (this.animationChanger == null)
            {
                Debug.LogError(string.Format("EventAnimationHelper animationChanger == null {0}", this.Character.name));
            }
            this.attachmentChanger = this.Character.GetComponentInChildren<AttachmentChanger>();

            // The parameter hashes are computed once here and reused by every SetBool call.
            this.isEventId = Animator.StringToHash("IsEvent");
            this.isForceId = Animator.StringToHash("IsForce");
            this.isBlendId = Animator.StringToHash("IsBlend");
        }

        public bool IsAnimatorNull
        {
            get { return (this.animator == null); }
        }

        public void Update()
        {
            // Nothing is reported while a scene is loading; pending names wait until loading ends.
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading)
            {
                return;
            }
            // The replaced animation is reported before the current one is checked, so listeners
            // get names in the order they were started.
            if (!string.IsNullOrEmpty(this.previousName))
            {
                string name = this.previousName;
                // Cleared before invoking, so a previousName set by a ChangeAnimation call inside
                // the callback survives.
                this.previousName = string.Empty;
                if (this.OnAnimationFinished != null)
                {
                    this.OnAnimationFinished(name);
                }
            }

            if (!string.IsNullOrEmpty(this.currentName))
            {
                // Without an animator the clip cannot be timed, so the pending name is reported at
                // once instead of waiting forever.
                if (this.animator == null)
                {
                    Debug.LogError("animator is null. Call OnAnimationFinished");
                    string name = this.currentName;
                    this.currentName = string.Empty;
                    if (this.OnAnimationFinished != null)
                    {
                        this.OnAnimationFinished(name);
                    }
                    return;
                }
                // Only the first clip on layer 0 is timed; when no clip info is available the name
                // stays pending until a later frame.
                var clips = this.animator.GetCurrentAnimatorClipInfo(0);
                if (clips != null && clips.Length > 0)
                {
                    var clip = clips[0].clip;
                    // For example, a 2.5 second clip is reported on the first Update where GetTime
                    // returns 2.5 or more.
                    if (this.animator.GetTime() >= clip.length)
                    {
                        string name = this.currentName;
                        this.currentName = string.Empty;
                        if (this.OnAnimationFinished != null)
                        {
                            this.OnAnimationFinished(name);
                        }
                    }
                }
            }
        }

        public void EventStart()
        {
            if (this.animator == null)
            {
                Debug.LogErrorFormat("animator is null");
                return;
            }
            // Control is taken only when a PlayerController was found and auto-disable is on;
            // EventEnd restores it under the same condition.
            if (this.playerController != null && this.isAutoDisablePlayerController)
            {
                this.playerController.IsEnableControll = false;
            }
            if (this.isEnableEventFlgControl)
            {
                this.animator.SetBool(this.isEventId, true);
            }
            // Unscaled time keeps the animation running while the time scale is zero; EventEnd
            // switches back to Normal.
            if (this.updateDuringPause)
            {
                this.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            }

            // Clearing both names drops any report still pending from before the event.
            this.currentName = string.Empty;
            this.previousName = string.Empty;
            if (this.IsResetClipIndex())
            {
                this.animationChanger.ResetClipIndex();
            }
        }

        public void EventEnd(bool force = false, bool blend = true)
        {
            if (this.animator == null)
            {
                Debug.LogErrorFormat("animator is null");
                return;
            }
            if (this.isEnableEventFlgControl)
            {
                this.animator.SetBool(this.isEventId, false);
            }
            if (this.updateDuringPause)
            {
                this.animator.updateMode = AnimatorUpdateMode.Normal;
            }
            // IsForce and IsBlend are written whatever isEnableEventFlgControl is set to.
            this.animator.SetBool(this.isForceId, force);
            this.animator.SetBool(this.isBlendId, blend);
            if (this.playerController != null && this.isAutoDisablePlayerController)
            {
                this.playerController.IsEnableControll = true;
            }
            // Spring ratio, event texture and look-at IK values changed during the event are reset
            // on the changer.
            this.animationChanger.ResetSpringRatio();
            this.animationChanger.ResetEventTexture();
            this.animationChanger.ResetLookAtIKParam();

            // Names are cleared without raising OnAnimationFinished, so an animation cut short by
            // EventEnd is never reported.
            this.currentName = string.Empty;
            this.previousName = string.Empty;
        }

        public void ChangeAnimation(string name, bool force = false, bool blend = true, bool loop = true, bool isResetFace = true)
        {
            // Only one replaced name is kept: ChangeAnimation("A"), then "B", then "C" before an
            // Update leaves previousName "B", and "A" is never reported.
            if (!string.IsNullOrEmpty(this.currentName))
            {
                this.previousName = this.currentName;
            }
            this.currentName = name;
            // The changer receives the converted clip name, while currentName keeps the requested
            // name that listeners receive.
            string targetName = AnimationNameHelper.ToClipName(this.animationChanger, name);
            this.animationChanger.ChangeAnimation(targetName, force, blend, loop, isResetFace);
        }

        public void LookAtTarget(Transform target)
        {
            // A missing character or target makes this a silent no-op.
            if (this.Character == null)
            {
                return;
            }
            if (target == null)
            {
                return;
            }
            Utility.LookAtXY(this.Character.transform, target);
        }
        public void LookAtTarget(Vector3 offsetPosition)
        {
            // The offset is added to the character's current position to give the point it turns
            // toward.
            Utility.LookAtXY(this.Character.transform, this.Character.transform.position + offsetPosition);
        }

        public void SetEnableFullBodyIK(bool enable)
        {
            // Only a PlayerCharacterMovement supports full-body IK; any other movement type, or
            // none, makes this a no-op.
            var player = this.characterMovement as PlayerCharacterMovement;
            if (player == null)
            {
                return;
            }
            player.SetEnableFullBodyIK(enable);
        }

        public void ServeStart(string attachmentClipName)
        {
            // Attachments are hidden at once and shown again only when the blend toward 1
            // completes.
            this.playerController.IsServe = true;
            this.attachmentChanger.SetVisibleAttachment(false);
            // The coroutine runs on the player controller, so it stops if that component's object
            // is disabled or destroyed.
            this.playerController.StartCoroutine(this.UpdateServeValue(0f, 1f, attachmentClipName));
        }

        public void ServeEnd()
        {
            this.playerController.IsServe = false;
            this.attachmentChanger.SetVisibleAttachment(false);
            // Blends Serve back from 1 to 0; attachments stay hidden afterwards.
            this.playerController.StartCoroutine(this.UpdateServeValue(1f, 0f, string.Empty));
        }

        public void SetVisibleAttachment(bool visible)
        {
            this.attachmentChanger.SetVisibleAttachment(visible);
        }

        /// <summary>
        /// Steps rate by 0.1 per frame, clamped at 1, so a blend from 0 to 1 passes 0.1, 0.2 and so
        /// on and takes roughly ten frames regardless of frame time.
        /// </summary>
        IEnumerator UpdateServeValue(float start, float goal, string attachmentClipName)
        {
            float rate = 0f;
            {
                float speed = 0.1f;
                while (rate < 1f)
                {
                    rate += speed;
                    rate = Mathf.Min(rate, 1f);
                    float value = Mathf.Lerp(start, goal, rate);
                    this.animator.SetFloat("Serve", value);
                    yield return null;
                }
            }
            // Only a blend toward 1 shows attachments again, using @ServeIdle when no clip name
            // was given.
            if (goal >= 1f)
            {
                if (string.IsNullOrEmpty(attachmentClipName))
                {
                    attachmentClipName = "@ServeIdle";
                }
                this.attachmentChanger.VisibleAttachmentsByAnimation(attachmentClipName);
                this.attachmentChanger.SetVisibleAttachment(true);
            }
            // Completion is reported as "Serve" for both directions.
            if (this.OnAnimationFinished != null)
            {
                this.OnAnimationFinished("Serve");
            }
        }

        /// <summary>
        /// Receives the name passed to ChangeAnimation, or "Serve".
        /// </summary>
        public delegate void OnFinishedCallback(string name);
    }
}
