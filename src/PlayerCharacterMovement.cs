/*
 * Drives the player character's rigidbody from movement input, runs a jump state machine fed by
 * animator state callbacks, and turns animation events into sounds, footstep effects and a pickup
 * shake event. Move applies forces, starts jumps, switches the foot grounder IK and physic
 * materials, and updates animator parameters. FixedUpdate then clamps horizontal speed, fades the
 * look-at IK between targets and runs the landing check. OnAnimatorStateEnter, Exit and Update set
 * the shared jump flags that Move and the landing check read, so a jump only lifts off once the
 * Jump_b state has been entered after Jump_a.
 */
using System.Text;
using UnityEngine;

namespace BRIMELIN {
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(CapsuleCollider))]
    public class PlayerCharacterMovement : CharacterMovement, IAnimatorStateReceiver {

        /// <summary>
        /// Raised by PickupItemShake; handlers take no arguments.
        /// </summary>
        public delegate void OnPickupItemShakeCallback();
        public event OnPickupItemShakeCallback OnPickupItemShake;

        // Animation
        [SerializeField]
        private AnimatorOverrideController[] animControllers;

        // Effect
        [SerializeField]
        private GameObject runGrassEffectPrefab;
        [SerializeField]
        private GameObject runSmokeEffectPrefab;
        [SerializeField]
        private GameObject runSplashEffectPrefab;

        /// <summary>
        /// Horizontal speed cap, chosen each step by SceneSequencer.IsInField(): the field value in
        /// the field, the cafe value otherwise.
        /// </summary>
        [SerializeField]
        private float cafeMaxMoveSpeed = 2.0f;
        [SerializeField]
        private float fieldMaxMoveSpeed = 2.0f;

        [SerializeField]
        private float minMoveSpeed = 0.35f;
        /// <summary>
        /// Lower bound on the dot product of the ground normal and the raw move vector in Move;
        /// input pointing into the ground more steeply than this is ignored for that call.
        /// </summary>
        [SerializeField]
        private float enableMoveAngle = -0.7f;

        private bool isEnableLookAt = true;
        /// <summary>
        /// Look-at weight changes by this much per second, so fading from the 0.7 maximum down to
        /// zero takes 0.35 seconds.
        /// </summary>
        private readonly float kLookAtSpeed = 2.0f;
        private readonly float kLookAtWeightMax = 0.7f;

        // Physic
        [SerializeField]
        private PhysicMaterial originPhysicMaterial;
        [SerializeField]
        private PhysicMaterial aerialPhysicMaterial;

        private RootMotion.FinalIK.GrounderFBBIK grounder;
        private RootMotion.FinalIK.FullBodyBipedIK fullBodyIK;

        private RootMotion.FinalIK.LookAtIK lookAtIK;
        private AutoLookAtManager autoLookAtManager;
        private Transform currentLookAtTarget;
        private float currentLookAtWeight;
        private AutoLookAtTarget autoLookAtTarget;
        private readonly float kEnableFootStepsRate = 0.8f;
        /// <summary>
        /// One-slot array reused every step to keep the character's own look-at target out of the
        /// manager's search.
        /// </summary>
        private Transform[] lookAtOmitList;

        // Animation hash cache
        private const string jump1AnimationName = "Base Layer.Playable.Jump_a";
        private const string jump2AnimationName = "Base Layer.Playable.Jump_b";
        private const string jump3AnimationName = "Base Layer.Playable.Jump_c";
        /// <summary>
        /// Compared with AnimatorStateInfo.fullPathHash, which is why the names include the layer
        /// and state-machine path.
        /// </summary>
        private int jump1AnimationHash;
        private int jump2AnimationHash;
        private int jump3AnimationHash;

        /// <summary>
        /// Jump flags shared between Move, the animator callbacks and the landing check; isBended
        /// is set on entering Jump_a, and isAerialPhysic runs from the jump request until Jump_c
        /// exits.
        /// </summary>
        private bool isJumpUp;
        private bool isJumpAnimation;
        private bool isBended;
        private bool isLanding;
        private bool isEnableLndingCheck;
        private bool isAerialPhysic;

        /// <summary>
        /// When set to false, UpdateLookAtTarget asks for no target and fades the current one out
        /// rather than cutting it.
        /// </summary>
        public bool IsEnableLookAt {
            set { isEnableLookAt = value; }
            get { return isEnableLookAt; }
        }

        public void SetEnableFullBodyIK(bool enable) {
            fullBodyIK.enabled = enable;
        }

        void Start() {
            // The override controller is picked by the index PlayerModelSelector returns; with an
            // empty array the Animator keeps its assigned controller.
            if (animControllers.Length > 0) {
                GetComponent<Animator>().runtimeAnimatorController = animControllers[GetComponent<PlayerModelSelector>().GetAnimatorIdx()];
            }
            SetupParam();
            autoLookAtManager = SingletonMonoBehaviour<AutoLookAtManager>.CheckInstance;
            grounder = GetComponent<RootMotion.FinalIK.GrounderFBBIK>();
            fullBodyIK = GetComponent<RootMotion.FinalIK.FullBodyBipedIK>();
            lookAtIK = GetComponentInChildren<RootMotion.FinalIK.LookAtIK>();
            autoLookAtTarget = GetComponent<AutoLookAtTarget>();
            lookAtOmitList = new Transform[1];

            // Look-at IK is switched on only when a manager exists, matching UpdateLookAtTarget,
            // which does nothing without one.
            if (autoLookAtManager) {
                lookAtIK.enabled = true;
            }
            lookAtIK.solver.clampSmoothing = 1;

            // Hashes are computed once here so the per-state callbacks compare integers instead of
            // strings.
            jump1AnimationHash = Animator.StringToHash(jump1AnimationName);
            jump2AnimationHash = Animator.StringToHash(jump2AnimationName);
            jump3AnimationHash = Animator.StringToHash(jump3AnimationName);
        }
        void FixedUpdate() {
            // Example with a field cap of 2.0: velocity (3, -1, 4) has horizontal speed 5, so it
            // becomes (1.2, -1, 1.6), keeping the vertical part.
            var checkMaxSpeed = SceneSequencer.IsInField() ? fieldMaxMoveSpeed : cafeMaxMoveSpeed;

            var velY = rigidBody.velocity.y;
            var horizontalVel = rigidBody.velocity;
            horizontalVel.y = 0f;
            var horizontalSpeed = horizontalVel.magnitude;

            if (horizontalSpeed > checkMaxSpeed) {
                horizontalVel = horizontalVel.normalized * checkMaxSpeed;
                horizontalVel = new Vector3(horizontalVel.x, velY, horizontalVel.z);
                rigidBody.velocity = horizontalVel;
            } else {
                // storeMove is the last ground-projected input from Move; MoveEnd clears it, so
                // the minimum-speed push applies only while input is held.
                var storedMove = this.storeMove;
                storedMove.y = 0f;
                var moveSpeed = storedMove.magnitude;
                // Example: storeMove (0.1, 0, 0) with horizontal speed 0.2 is below 0.35, so
                // velocity becomes (0.35, velY, 0) to stop the character creeping.
                if (moveSpeed > 0 && horizontalSpeed < minMoveSpeed) {
                    storedMove = storedMove.normalized * minMoveSpeed;
                    storedMove = new Vector3(storedMove.x, velY, storedMove.z);
                    rigidBody.velocity = storedMove;
                }
            }

            UpdateLookAtTarget();
            UpdateCurrentSpeed();
            UpdateCheckLnding();
        }

        /// <summary>
        /// Animation-event entry point; only the text before the first '@' selects the case, so
        /// "Jump@x" acts as "Jump", and unmatched names, including an empty string, do nothing.
        /// </summary>
        public void MotionEffectEvents(string type) {
            var arg = type.Split('@');
            type = arg[0];
            switch (type) {
                case "Jump": {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionJump);
                    }
                    break;
                case "Landing": {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionLanding);
                    }
                    break;
                // Spawns footstep visuals only, with no sound, and only at or above the speed cap.
                case "LandingFootSteps": {
                        var checkMaxSpeed = SceneSequencer.IsInField() ? fieldMaxMoveSpeed : cafeMaxMoveSpeed;
                        var isCheckSpeed = (currentSpeed >= checkMaxSpeed);
                        if(!isCheckSpeed) {
                            break;
                        }
                        FootSteps(true, false);
                    }
                    break;
                case "Whistle": {
                        if (SingletonMonoBehaviour<CharacterRollDefiner>.Instance.IsPlayerBoy) {
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionWhistleBoy);
                        } else {
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionWhistleGirl);
                        }
                    }
                    break;
                // With a cap of 2.0 and the 0.8 rate, this plays step sounds only for speeds from
                // 0.35 up to but not including 1.6; FootSteps covers 1.6 and above, so the two
                // events do not overlap.
                case "FootStepsWalk": {
                        var checkMaxSpeed = SceneSequencer.IsInField() ? fieldMaxMoveSpeed : cafeMaxMoveSpeed;
                        var isCheckSpeed = (currentSpeed >= minMoveSpeed && currentSpeed < checkMaxSpeed * kEnableFootStepsRate);
                        if (!isCheckSpeed) {
                            break;
                        }
                        FootSteps(false, true);
                    }
                    break;
                case "FootSteps": {
                        var checkMaxSpeed = SceneSequencer.IsInField() ? fieldMaxMoveSpeed : cafeMaxMoveSpeed;
                        var isCheckSpeed = (currentSpeed >= checkMaxSpeed * kEnableFootStepsRate);
                        if(!isCheckSpeed) {
                            break;
                        }
                        // At 1.6 to below 2.0 only the sound plays; from 2.0 up the visual effect
                        // is added.
                        var isRun = (currentSpeed >= checkMaxSpeed);
                        FootSteps(isRun, true);
                    }
                    break;
                case "Pick": {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionPick);
                    }
                    break;
                case "Shake": {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionShakeTree);
                    }
                    break;
                case "Throw": {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMotionThrow);
                    }
                    break;
                // Plays only while moving at least the minimum speed; the sound key is a literal
                // name, not a Key constant.
                case "Serve": {
                        var isCheckSpeed = (currentSpeed >= minMoveSpeed);
                        if (!isCheckSpeed) {
                            break;
                        }
                        if (SingletonMonoBehaviour<CharacterRollDefiner>.Instance.IsPlayerBoy) {
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, "MotionCatering");
                        } else {
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, "MotionCatering_02");
                        }
                    }
                    break;
                default: {
                    }
                    break;
            }
        }
        /// <summary>
        /// Passes the event string straight through as the sound name.
        /// </summary>
        public void PlaySEEvents(string name) {
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, name);
        }
        public void PlayRandomVersionSEEvents(string name) {
            Debug.Log("PlayRandomVersionSEEvents no support");
        }
        public void PlayOneByOneSEEvents(string name) {
            Debug.Log("PlayOneByOneSEEvents no support");
        }

        /// <summary>
        /// Lets animation events fire OnPickupItemShake; nothing happens if nobody has subscribed.
        /// </summary>
        public void PickupItemShake() {
            if (OnPickupItemShake != null) {
                OnPickupItemShake();
            }
        }


        /// <summary>
		/// Raises the animator state enter event.
		/// </summary>
		/// <param name="stateInfo">State info.</param>
		public void OnAnimatorStateEnter(AnimatorStateInfo stateInfo) {
            // Entering Jump_a consumes the jump request by clearing IsJump and resets
            // IsEnableLnding so the landing from a previous jump cannot carry over.
            if (jump1AnimationHash == stateInfo.fullPathHash) {
                isJumpAnimation = true;
                isBended = true;
                animator.SetBool("IsJump", false);
                animator.SetBool("IsEnableLnding", false);
            } else if (jump2AnimationHash == stateInfo.fullPathHash) {
                // Lift-off is armed only when Jump_b follows Jump_a; Move applies the impulse and
                // clears isJumpUp.
                if (isBended) {
                    isJumpUp = true;
                }
                isBended = false;
                isLanding = false;
                isEnableLndingCheck = false;
            } else if (jump3AnimationHash == stateInfo.fullPathHash) {
                isLanding = true;
            }
        }

        /// <summary>
        /// Raises the animator state exit event.
        /// </summary>
        /// <param name="stateInfo">State info.</param>
        public void OnAnimatorStateExit(AnimatorStateInfo stateInfo) {
            // Clearing isJumpUp here drops a lift-off that Move never consumed before Jump_b
            // ended.
            if (jump2AnimationHash == stateInfo.fullPathHash) {
                isJumpUp = false;
            } else if (jump3AnimationHash == stateInfo.fullPathHash) {
                isJumpAnimation = false;
                isLanding = false;
                isAerialPhysic = false;
            }
        }

        /// <summary>
        /// Raises the animator state update event.
        /// </summary>
        /// <param name="stateInfo">State info.</param>
        public void OnAnimatorStateUpdate(AnimatorStateInfo stateInfo) {
            // Marks that Jump_b updated since the last FixedUpdate; UpdateCheckLnding reads it and
            // resets it every fixed step.
            if (jump2AnimationHash == stateInfo.fullPathHash) {
                isCheckLnding = true;
            }
        }


        public override string GetInfo() {
            var sb = new StringBuilder();

            sb.Append(base.GetInfo());

            return sb.ToString();
        }

        /// <summary>
        /// CheckGround runs first so isGrounded and groundNormal are current for the rest of the
        /// call; without a grounder the call stops before any force is applied.
        /// </summary>
        public override void Move(Vector3 move, bool isJump = false, bool isFall = false, float roll = 0.0f) {
            CheckGround();
            if (grounder == null) {
                return;
            }

            if (isGrounded) {
                // A new jump is accepted only on the ground and when no jump animation is playing,
                // or during landing; it only sets the animator flag, and lift-off waits for
                // Jump_b.
                if (!isJumpAnimation || isLanding) {
                    if (isJump) {
                        animator.SetBool("IsJump", true);
                        isAerialPhysic = true;
                    }
                }
            }

            // Example: during crouch or landing, input of magnitude 1 becomes 0.6.
            if (isBended || isLanding) {
                move *= 0.6f;
            }

            // Zero input stops grounded horizontal drift through MoveEnd, but the call continues
            // so animator and rotation updates still run.
            if (move.magnitude <= 0.0f) {
                MoveEnd();
            }

            // The raw, un-normalised move is used here; on flat ground with normal (0, 1, 0),
            // horizontal input gives 0 and passes.
            float angle = Vector3.Dot(groundNormal, move);
            if (angle < enableMoveAngle) {
                return;
            }

            if (move.magnitude > 1f) {
                move.Normalize();
            }
            move = Vector3.ProjectOnPlane(move, groundNormal);
            storeMove = move;

            if (rigidBody == null) {
                return;
            }

            // Dividing by Time.deltaTime makes the force grow as the step gets shorter.
            rigidBody.AddForce(move * speed / Time.deltaTime);

            // In the air the gravity scale rises by addGravityScale times twice deltaTime each
            // call, up to maxGravityScale.
            if (!isGrounded) {
                currentGravityScale += addGravityScale * Time.deltaTime * 2.0f;
                currentGravityScale = Mathf.Min(currentGravityScale, maxGravityScale);
                // Only the amount beyond normal gravity is added; a scale of 1.5 adds 0.5 times
                // Physics.gravity.
                var gravity = Physics.gravity * currentGravityScale - Physics.gravity;
                rigidBody.AddForce(gravity);
                // The shorter air check distance is used while rising and the default one while
                // falling.
                groundCheckDistance = (rigidBody.velocity.y < 0) ? defaultGroundCheckDistance : airGroundCheckDistance;
            }

            // ジャンプ上昇
            if (isJumpUp) {
                // Vertical velocity is zeroed first so each jump impulse starts from the same
                // vertical speed, and isJumpUp is cleared so it fires once.
                rigidBody.velocity = new Vector3(rigidBody.velocity.x, 0.0f, rigidBody.velocity.z);
                rigidBody.AddForce(Vector3.up * jumpPower, ForceMode.Impulse);
                isGrounded = false;
                groundCheckDistance = airGroundCheckDistance;
                currentGravityScale = 1.0f;
                isJumpUp = false;
            }
            // Foot grounding and leg mapping weights change only when the grounded-in-field state
            // flips, not on every call.
            var enableGrounder = (isGrounded && SceneSequencer.IsInField());
            if (grounder.enabled != enableGrounder) {
                grounder.enabled = enableGrounder;
                fullBodyIK.solver.leftLegMapping.weight = enableGrounder ? 1 : 0;
                fullBodyIK.solver.rightLegMapping.weight = enableGrounder ? 1 : 0;
            }
            // During a jump animation the grounder ends each call disabled, even after the check
            // above switched it on.
            if (grounder.enabled && isJumpAnimation) {
                grounder.enabled = false;
            }

            // Physic material settings
            if (isAerialPhysic == false) {
                // Every collider on this object gets the same material, the aerial one from the
                // jump request until Jump_c exits.
                foreach (var col in GetComponents<Collider>()) {
                    col.material = originPhysicMaterial;
                }
            } else {
                foreach (var col in GetComponents<Collider>()) {
                    col.material = aerialPhysicMaterial;
                }
            }

            // update the animator parameters
            animator.SetBool("IsGrounded", isGrounded);
            // Forward is damped over 0.1 seconds, so the blend eases toward the new input
            // magnitude.
            forwardAnimValue = move.magnitude;
            animator.SetFloat("Forward", forwardAnimValue, 0.1f, Time.deltaTime);

            // 移動中に方向転換
            if (forwardAnimValue != 0f) {
                var moveTo = move;
                moveTo.y = 0.0f;
                // The flattened move gives a yaw-only target, so turning never tilts the body.
                Quaternion targetRotation = Quaternion.LookRotation(moveTo);
                var angleTo = Quaternion.Angle(transform.rotation, targetRotation);
                if (angleTo != 0f) {
                    // Turns part of the way each call at turnSpeed times deltaTime, giving a
                    // gradual turn.
                    rigidBody.rotation = Quaternion.Slerp(transform.rotation, targetRotation, turnSpeed * Time.deltaTime);
                }
            }
        }
        /// <summary>
        /// Horizontal velocity is zeroed only when grounded, so an airborne character keeps its
        /// momentum; storeMove is always cleared.
        /// </summary>
        public void MoveEnd() {
            if (isGrounded) {
                var velY = rigidBody.velocity.y;
                rigidBody.velocity = new Vector3(0f, velY, 0f);
            }
            storeMove = Vector3.zero;
        }
        /// <summary>
        /// Riding is allowed only when grounded, not in a jump animation and with no pending IsJump
        /// request.
        /// </summary>
        public bool IsEnableRideDragon() {
            if (isGrounded == false || isJumpAnimation || animator.GetBool("IsJump")) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A new target is reached by fading the current weight to zero, switching targets, then
        /// fading up to 0.7; when look-at is disabled the new target is null, so the old one fades
        /// out and is cleared.
        /// </summary>
        private void UpdateLookAtTarget() {
            if (autoLookAtManager == null) {
                return;
            }
            if (!lookAtIK.enabled) {
                lookAtIK.enabled = true;
            }
            // The character's own look-at target is put in the omit list so the manager does not
            // return it.
            lookAtOmitList[0] = autoLookAtTarget.Target;
            Transform newTarget = null;
            if (IsEnableLookAt) {
                newTarget = autoLookAtManager.Get(transform, lookAtOmitList);
            }
            // The target changes only once the weight has reached zero, so the head never snaps
            // between targets.
            if (currentLookAtTarget != newTarget) {
                currentLookAtWeight -= Time.deltaTime * kLookAtSpeed;
                currentLookAtWeight = Mathf.Clamp01(currentLookAtWeight);
                if (currentLookAtWeight <= 0f) {
                    currentLookAtTarget = newTarget;
                }
            } else if (currentLookAtTarget != null) {
                // The weight grows back only while a target is held, capped at 0.7 so the head
                // never fully locks on.
                currentLookAtWeight += Time.deltaTime * kLookAtSpeed;
                currentLookAtWeight = Mathf.Min(currentLookAtWeight, kLookAtWeightMax);
            }
            lookAtIK.solver.IKPositionWeight = currentLookAtWeight;
            lookAtIK.solver.target = currentLookAtTarget;
        }

        /// <summary>
        /// Foots the steps.
        /// </summary>
        /// <param name="isEnableVisualEffect">If set to <c>true</c> is enable visual effect.</param>
        /// <param name="isEnableSoundEffect">If set to <c>true</c> is enable sound effect.</param>
        private void FootSteps(bool isEnableVisualEffect, bool isEnableSoundEffect) {
            // The footstep sound set is chosen by the player's character role, boy or girl.
            SEPlayer.FootStepCharaType charaType;
            if (SingletonMonoBehaviour<CharacterRollDefiner>.Instance.IsPlayerBoy) {
                charaType = SEPlayer.FootStepCharaType.kChara01;
            } else {
                charaType = SEPlayer.FootStepCharaType.kChara02;
            }

            // Rain counts only in the field; it changes the sound variant and swaps grass or smoke
            // effects for the splash effect.
            bool isCheckWeather = (Weather.HasWeatherFlag(SingletonMonoBehaviour<Weather>.Instance.CurrentWeather, WeatherFlags.Rainy) && SceneSequencer.IsInField());
            // The surface is probed below the current position using the current
            // groundCheckDistance.
            switch (Utility.CheckFootStepResult(transform.position, groundCheckDistance)) {
                case Utility.FootStepResult.Grass: {
                        if (isEnableSoundEffect) {
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(charaType, SEPlayer.FootStepGroundType.kGrass, isCheckWeather);
                        }
                        // The sound is chosen before this check, so sound-only calls still play
                        // it.
                        if (isEnableVisualEffect == false) {
                            break;
                        }
                        if (isCheckWeather) {
                            if (runSplashEffectPrefab) {
                                Instantiate(runSplashEffectPrefab, transform.position, transform.rotation, transform.parent);
                            }
                        } else {
                            if (runGrassEffectPrefab) {
                                Instantiate(runGrassEffectPrefab, transform.position, transform.rotation, transform.parent);
                            }
                        }
                        break;
                    }
                case Utility.FootStepResult.Road: {
                        if (isEnableSoundEffect) {
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(charaType, SEPlayer.FootStepGroundType.kRoad, isCheckWeather);
                        }
                        if (isEnableVisualEffect == false) {
                            break;
                        }
                        // Roads show a visual effect only in the rain.
                        if (isCheckWeather) {
                            if (runSplashEffectPrefab) {
                                Instantiate(runSplashEffectPrefab, transform.position, transform.rotation, transform.parent);
                            }
                        }
                        break;
                    }
                case Utility.FootStepResult.Sand: {
                        if (isEnableSoundEffect) {
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(charaType, SEPlayer.FootStepGroundType.kSand, isCheckWeather);
                        }
                        if (isEnableVisualEffect == false) {
                            break;
                        }
                        if (isCheckWeather) {
                            if (runSplashEffectPrefab) {
                                Instantiate(runSplashEffectPrefab, transform.position, transform.rotation, transform.parent);
                            }
                        } else
                            if(runSmokeEffectPrefab) {
                            Instantiate(runSmokeEffectPrefab, transform.position, transform.rotation, transform.parent);
                        }
                        break;
                    }
                // Any other surface plays the stone sound and never spawns an effect.
                case Utility.FootStepResult.Other: {
                        if (isEnableSoundEffect) {
                            SingletonMonoBehaviour<SEPlayer>.Instance.PlayFootSteps(charaType, SEPlayer.FootStepGroundType.kStone, isCheckWeather);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Set by OnAnimatorStateUpdate during Jump_b and cleared at the end of every
        /// UpdateCheckLnding call.
        /// </summary>
        private bool isCheckLnding;
        /// <summary>
        /// Once lift-off is seen (airborne and rising), landing is enabled as soon as the character
        /// falls or touches ground; a grounded, non-rising body enables it at once for jumps that
        /// never left the ground.
        /// </summary>
        private void UpdateCheckLnding() {
            if (isCheckLnding) {
                if (isEnableLndingCheck && rigidBody.velocity.y <= 0.0f) {
                    animator.SetBool("IsEnableLnding", true);
                } else if (isEnableLndingCheck && isGrounded) {
                    animator.SetBool("IsEnableLnding", true);
                } else if (!isGrounded && rigidBody.velocity.y > 0.0f) {
                    // Arms the check only after real upward motion, so the next steps can detect
                    // the fall.
                    isEnableLndingCheck = true;
                } else if (isGrounded && rigidBody.velocity.y <= 0.0f) {
                    // Covers a jump that never left the ground, which would otherwise stay in
                    // Jump_b.
                    animator.SetBool("IsEnableLnding", true);
                }
            }
            // Cleared every step, so the check runs only in fixed steps that follow a Jump_b
            // update.
            isCheckLnding = false;
        }
    }
}
