/*
 * Moves a Rigidbody-driven dragon on the ground and in the air, and plays its special event
 * animations, sounds and particle effects. Start must run first, because it creates the
 * EventAnimationHelper, the effect instances and the wing trails that Update and Move use. Move is
 * called with input each tick. It checks the ground, pushes the body, and handles flaps (which
 * cost stamina), dives, extra gravity, foot IK, trails and turning. Update runs the flap and dive
 * forces and timers, then picks RideDragonMotion, which Move and FixedUpdate read on their next
 * call. FixedUpdate caps horizontal speed. Animation events call MotionEffectEvents and
 * PlaySEEvents to play sounds and spawn footstep effects.
 */
using UnityEngine;
using RootMotion.FinalIK;

namespace BRIMELIN
{
	/// <summary>
	/// Unity adds a Rigidbody and an Animator automatically when this component is attached.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(Animator))]
	public class DragonCharacterMovement : CharacterMovement, IAnimatorStateReceiver
	{
		/// <summary>
		/// Horizontal speed cap used by FixedUpdate, and the threshold at or above which FootSteps
		/// counts as running and spawns run effects.
		/// </summary>
		[SerializeField]
		private float maxMoveSpeed = 2f;

		/// <summary>
		/// In FixedUpdate, any non-zero stored input shorter than this sets the velocity to this
		/// speed in the same direction.
		/// </summary>
		[SerializeField]
		private float minMoveSpeed = 0.35f;

		/// <summary>
		/// Upward push used by Update during the flap window. The per-frame force is flyPower * 60
		/// * 1.66 * deltaTime, so 24 gives about 2390 per second.
		/// </summary>
		[SerializeField]
		private float flyPower = 24f;

		/// <summary>
		/// Downward push used by Update while isFalling, scaled in the same way as flyPower.
		/// </summary>
		[SerializeField]
		private float fallPower = 24f;

		/// <summary>
		/// While RideDragonMotion is FlyGlid, this multiplies both the speed cap and the movement
		/// force. With maxMoveSpeed 2, the cap becomes 6.
		/// </summary>
		[SerializeField]
		private float glideSpeedScale = 3f;

		/// <summary>
		/// Multiplies the current gravity scale while flying. At 0.4, a gravity scale of 2 becomes
		/// 0.8.
		/// </summary>
		[SerializeField]
		private float flyingGravityScaleRate = 0.4f;

		/// <summary>
		/// Seconds that the flap force keeps pushing after each flap. It is copied into
		/// currentFlightDuration.
		/// </summary>
		[SerializeField]
		private float flightDuration = 0.2f;

		/// <summary>
		/// Added to boredom on every Update frame, not per second, while the dragon is not ridden.
		/// At 60 fps and 0.1, that is 6 per second.
		/// </summary>
		[SerializeField]
		private float boredomIncrease = 0.1f;

		/***************/
		//! コールなど特殊モーション用のanimation名.
		[SerializeField]
		private string sleepAnimationName = "@Sleep";
		[SerializeField]
		private string callAnimationName = "@Call";
		[SerializeField]
		private string tackleAnimationName = "@Tackle";
		[SerializeField]
		private string shakeAnimationName = "@Shake";
		[SerializeField]
		private string tiredAnimationName = "@Tired";
		[SerializeField]
		private string doubtAnimationName = "@Doubt";
		[SerializeField]
		private string struggleAnimationName = "@Struggle";
		[SerializeField]
		private string joyAnimationName = "@Joy";
		[SerializeField]
		private string angryAnimationName = "@Angry";
		[SerializeField]
		private string sadAnimationName = "@Sad";
		/// <summary>
		/// Each of these names is returned by GetEventActionAnimationName for its EventActionType.
		/// Creep maps to this field.
		/// </summary>
		[SerializeField]
		private string creepAnimationName = "@Hole";

		/// <summary>
		/// Instantiated once in Start under the parent. The single instance is moved and replayed
		/// on each jump and on each ridden landing.
		/// </summary>
		[SerializeField]
		private GameObject flyEffectPrefab;

		/// <summary>
		/// Instantiated once in Start. The instance is repositioned and replayed on each flap.
		/// </summary>
		[SerializeField]
		private GameObject flyupEffectPrefab;

		/// <summary>
		/// One instance is made per entry of wingTrailAttachBoneNames and parented to the bone
		/// found by that name.
		/// </summary>
		[SerializeField]
		private GameObject wingTrailEffectPrefab;

		/// <summary>
		/// Its length sets the number of trail renderers.
		/// </summary>
		[SerializeField]
		private string[] wingTrailAttachBoneNames;

		/// <summary>
		/// Unlike the fly effects, each run effect is instantiated anew on every qualifying running
		/// footstep, at the dragon's current position and rotation.
		/// </summary>
		[SerializeField]
		private GameObject runGrassEffectPrefab;

		[SerializeField]
		private GameObject runSmokeEffectPrefab;

		[SerializeField]
		private GameObject runMudEffectPrefab;

		[SerializeField]
		private GameObject runSplashEffectPrefab;

		/// <summary>
		/// 特殊モーションの状態一覧.
		/// </summary>
		/// <remarks>
		///  Unityと管理を統一したので、並び替えは禁止
		/// </remarks>
		public enum EventActionType
		{
			/// <summary>
			/// currentEventActionType returns to None after a loop stops or a one-shot finishes.
			/// GetEventActionAnimationName has no name for None.
			/// </summary>
			None = -1,
			Sleep = 0,
			Call,
			Tackle,
			Shake,
			Tired,
			Doubt,
			Struggle,
			Joy,
			Angry,
			Sad,
			Creep,
		};

		/// <summary>
		/// Full state paths played in Start only to measure the jump state's length.
		/// </summary>
		private const string jumpAnimationName = "Base Layer.Playable.Jump";
		private const string groundedAnimationName = "Base Layer.Playable.Grounded";

		/// <summary>
		/// Set by a flap and cleared when Move finds the ground. It enables the flap force in
		/// Update and the reduced gravity in Move.
		/// </summary>
		private bool isFlying;
		/// <summary>
		/// Recomputed on every Move call. It is true only when airborne, isFall was requested and
		/// no Water-layer hit lies below.
		/// </summary>
		private bool isFalling;
		/// <summary>
		/// Counts down in Update and is clamped at 0. The flap force applies only while it is above
		/// 0.
		/// </summary>
		private float currentFlightDuration;
		/// <summary>
		/// Counts down from flyupDurationTime after each flap. While it is above 0, Update will not
		/// choose FlyGlid.
		/// </summary>
		private float flyupDuration;
		/// <summary>
		/// Reset to 0 by any non-zero move input in Move.
		/// </summary>
		private float boredom;
		/// <summary>
		/// Read from the collider's material in Start. It stays 0 if there is no collider.
		/// </summary>
		private float defaultStaticFriction;
		/// <summary>
		/// Length in seconds of the jump state, measured in Start. NavMeshJump uses it.
		/// </summary>
		private float jumpAnimationTime;

		/// <summary>
		/// True from a Loop or OneShot start until EventAnimationEnd or LoopActionStop clears it.
		/// </summary>
		private bool isRunningEventAnimation;

		/// <summary>
		/// ループしているアニメーションを再生中か.
		/// </summary>
		private bool isRunningLoopAnimation;
		/// <summary>
		/// アニメーション終了時に状態解除するか.
		/// </summary>
		private bool isEventAnimationEndForce;
		/// <summary>
		/// 状態が特殊モーション中か.
		/// </summary>
		private EventActionType currentEventActionType = EventActionType.None;

		/// <summary>
		/// Created in Start. Update calls it every frame, so Update cannot run safely before Start.
		/// </summary>
		private EventAnimationHelper eventAnimationHelper;

		/// <summary>
		/// May be null when the object has no GrounderQuadruped. Move and ResetGrounder check for
		/// that.
		/// </summary>
		private GrounderQuadruped grounder;

		private GameObject flyEffect;
		private GameObject flyupEffect;

		/// <summary>
		/// Holds one renderer per wing bone name. All are zero width until a glide starts.
		/// </summary>
		private TrailRenderer[] trailRenderers;
		/// <summary>
		/// Full widths read from the prefab's renderer before it is zeroed. Gliding grows the
		/// trails back toward these widths.
		/// </summary>
		private float trailRendererStartWidth;
		private float trailRendererEndWidth;

		/// <summary>
		/// Tracks whether the wind-noise loop is playing, so PlayLoop and Stop run once per glide
		/// start and end.
		/// </summary>
		private bool isValidTrail;

		/// <summary>
		/// Trail lifetime, also passed to PlayLoop when the wind noise starts.
		/// </summary>
		private readonly float trailRendererTime = 0.4f;

		private AudioSource audioSource;

		/// <summary>
		/// One of three conditions, with grounded and in-field, for enabling the grounder in Move.
		/// </summary>
		private bool isEnableFootIK = true;
		/// <summary>
		/// Minimum gap between flaps. currentFlyupWaitTime is clamped with Clamp01, so it can never
		/// exceed 1.
		/// </summary>
		private readonly float flyupWaitTime = 0.6f;
		private float currentFlyupWaitTime;
		private readonly float flyupDurationTime = 1.2f;
		/// <summary>
		/// Lowers the landing effect below the transform's position.
		/// </summary>
		private readonly Vector3 landingEffectOffset = new Vector3(0f, -0.3f, 0f);
		/// <summary>
		/// Sideways x component of the up vector used for banking when rolling in a glide.
		/// </summary>
		private readonly float glideTilt = 0.3f;

		/// <summary>
		/// Recomputed on every Update. Move and FixedUpdate read the value from the last Update.
		/// </summary>
		public DragonRideControlManager.RideDragonMotionType RideDragonMotion { get; private set; }

		/// <summary>
		/// 現在の特殊モーション状態取得.
		/// </summary>
		public EventActionType CurrentEventActionType
		{
			get { return currentEventActionType; }
		}

		/// <summary>
		/// 特殊状態のアニメーションからアニメーション名を引っ張ってくる.
		/// </summary>
		/// <returns>The event action animation name.</returns>
		/// <param name="type">Type.</param>
		private string GetEventActionAnimationName(EventActionType type)
		{
			// Returns the configured animation name for the type, or string.Empty for None.
			switch (type)
			{
				case EventActionType.Sleep:		return sleepAnimationName;
				case EventActionType.Call:		return callAnimationName;
				case EventActionType.Tackle:	return tackleAnimationName;
				case EventActionType.Shake:		return shakeAnimationName;
				case EventActionType.Tired:		return tiredAnimationName;
				case EventActionType.Doubt:		return doubtAnimationName;
				case EventActionType.Struggle:	return struggleAnimationName;
				case EventActionType.Joy:		return joyAnimationName;
				case EventActionType.Angry:		return angryAnimationName;
				case EventActionType.Sad:		return sadAnimationName;
				case EventActionType.Creep:		return creepAnimationName;
			}
			return string.Empty;
		}

		/// <summary>
		/// ループするイベントアニメーションの開始.
		/// </summary>
		/// <param name="type">ループさせるアクションのタイプ.</param>
		/// <param name="isStop">動きを止めるか.</param>
		/// <param name="lookAt">ターゲットに視線を向けるか.</param>
		/// <param name="target">視線ターゲット指定.</param>
		/// <param name="force">フォースで開始.</param>
		public void LoopActionStart(EventActionType type, bool isStop = true, bool lookAt = false, Transform target = null, bool force = false)
		{
			// Differs from OneShotActionStart only in passing force through and passing true as
			// the fourth argument to ChangeAnimation.
			eventAnimationHelper.EventStart();
			eventAnimationHelper.ChangeAnimation(GetEventActionAnimationName(type), force, true, true, true);
			// The type is stored before the Sleep check below, so that check sees the new type.
			currentEventActionType = type;

			if (lookAt)
			{
				eventAnimationHelper.LookAtTarget(target);
			}

			if (isStop)
			{
				// Clears the whole velocity, including y.
				rigidBody.velocity = Vector3.zero;
			}

			// The sleep sound plays only on a non-forced start.
			if (currentEventActionType == EventActionType.Sleep && !force)
			{
				SEPlayer.Instance.PlayDragonMotionSE(audioSource, SEPlayer.Channel.kStandard, SEPlayer.DragonMotionSE.kSleep, DragonStatus.Instance.CurrentDragonPhase);
			}

			// With isRunningLoopAnimation set, OnEventAnimationFinished ignores finish callbacks.
			// A loop ends only through LoopActionStop or EventAnimationEnd.
			isRunningEventAnimation = true;
			isRunningLoopAnimation = true;
		}

		/// <summary>
		/// ループするイベントアニメーションを止める.
		/// </summary>
		/// <param name="force">通常モーション開始する時にForceで止めてCrossfadeしている</param>
		public void LoopActionStop(bool force = false)
		{
			// EventAnimationEnd uses the force flag from before this call. The force argument is
			// stored afterward and only affects the next end.
			EventAnimationEnd();

			// This must run before the type is reset below, because the wake-up sound depends on
			// the type still being Sleep.
			if (currentEventActionType == EventActionType.Sleep && !force)
			{
				SEPlayer.Instance.PlayDragonMotionSE(audioSource, SEPlayer.Channel.kStandard, SEPlayer.DragonMotionSE.kWakeUp, DragonStatus.Instance.CurrentDragonPhase);
			}

			currentEventActionType = EventActionType.None;
			isRunningEventAnimation = false;
			isRunningLoopAnimation = false;
			isEventAnimationEndForce = force;
		}

		/// <summary>
		/// 状態解除リクエスト.
		/// </summary>
		public void RequestEventAnimationEndForce()
		{
			// Makes the next EventAnimationEnd call EventEnd with force:true. That call then
			// clears the flag.
			isEventAnimationEndForce = true;
		}

		/// <summary>
		/// 一度だけのイベントアニメーションの開始.
		/// </summary>
		/// <param name="type">ループさせるアクションのタイプ.</param>
		/// <param name="isStop">動きを止めるか.</param>
		/// <param name="lookAt">ターゲットに視線を向けるか.</param>
		/// <param name="target">視線ターゲット指定.</param>
		public void OneShotActionStart(EventActionType type, bool isStop = true, bool lookAt = false, Transform target = null)
		{
			eventAnimationHelper.EventStart();
			// Passes false for both force and the fourth argument, unlike the loop version.
			eventAnimationHelper.ChangeAnimation(GetEventActionAnimationName(type), false, true, false, true);
			currentEventActionType = type;

			if (lookAt)
			{
				eventAnimationHelper.LookAtTarget(target);
			}

			if (isStop)
			{
				rigidBody.velocity = Vector3.zero;
			}

			isRunningEventAnimation = true;
			// The loop flag stays false, so OnEventAnimationFinished can end this one-shot when
			// its clip finishes.
			isRunningLoopAnimation = false;
		}

		/// <summary>
		/// 特殊モーション中か.
		/// </summary>
		public bool IsRunningEventAnimation
		{
			get { return isRunningEventAnimation; }
		}

		/// <summary>
		/// アニメーションの終了を知らせる.
		/// 通常は各モーションの最後に送られてくるFinishedイベントで勝手に解除されるが、
		/// 延命や剥製の場合に強制終了したいのでAPIを作って管理.
		/// </summary>
		public void EventAnimationEnd()
		{
			// Does nothing when no event is running, so extra calls have no effect.
			if (isRunningEventAnimation)
			{
				if (isEventAnimationEndForce)
				{
					eventAnimationHelper.EventEnd(force:true, blend:true);
				}
				else
				{
					eventAnimationHelper.EventEnd(force:false, blend:true);
				}

				// currentEventActionType is left as it is. Callers such as LoopActionStop and
				// OnEventAnimationFinished reset it themselves.
				isRunningEventAnimation = false;
				isRunningLoopAnimation = false;
				isEventAnimationEndForce = false;
			}
		}

		/// <summary>
		/// FootIKの有効設定.
		/// </summary>
		public bool IsEnableFootIK
		{
			set { isEnableFootIK = value; }
		}

		public AudioSource DragonAudioSource
		{
			get { return audioSource; }
		}

		private void Start()
		{
			SetupParam();

			Collider collider = GetComponent<Collider>();
			if (collider)
			{
				defaultStaticFriction = collider.material.staticFriction;
			}

			grounder = GetComponent<GrounderQuadruped>();

			eventAnimationHelper = new EventAnimationHelper();
			eventAnimationHelper.Setup(gameObject);
			// Unsubscribed in OnDestroy.
			eventAnimationHelper.OnAnimationFinished += OnEventAnimationFinished;

			audioSource = GetComponent<AudioSource>();

			/** ジャンプ時間取得 **/
			animator.Play(jumpAnimationName);
			// Update(0) makes the animator enter the jump state now, so
			// GetCurrentAnimatorStateInfo reports its length. The Grounded state is then played
			// back the same way.
			animator.Update(0);

			AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
			jumpAnimationTime = animatorStateInfo.length;

			animator.Play(groundedAnimationName);
			animator.Update(0);
			/******/

			if (flyEffectPrefab)
			{
				// Parented to the dragon's parent rather than the dragon, so it stays where it was
				// placed instead of following the body.
				flyEffect = GameObject.Instantiate(flyEffectPrefab, transform.parent) as GameObject;
			}

			if (flyupEffectPrefab)
			{
				flyupEffect = GameObject.Instantiate(flyupEffectPrefab, transform.parent) as GameObject;
			}

			trailRenderers = new TrailRenderer[wingTrailAttachBoneNames.Length];

			for (int i = 0; i < wingTrailAttachBoneNames.Length; i++)
			{
				// FindDeepChild looks up the bone by name. The trail is then snapped to the bone's
				// origin and orientation.
				GameObject trailRendererObject = GameObject.Instantiate(wingTrailEffectPrefab, Utility.FindDeepChild(transform, wingTrailAttachBoneNames[i], false)) as GameObject;

				trailRendererObject.transform.localPosition = Vector3.zero;
				trailRendererObject.transform.localRotation = Quaternion.identity;

				TrailRenderer trailRenderer = trailRendererObject.GetComponent<TrailRenderer>();
				// Widths are saved before being zeroed, so the trails start invisible.
				trailRendererStartWidth = trailRenderer.startWidth;
				trailRendererEndWidth = trailRenderer.endWidth;
				trailRenderer.time = trailRendererTime;
				trailRenderer.startWidth = 0;
				trailRenderer.endWidth = 0;

				trailRenderers[i] = trailRenderer;
			}
		}

		void OnDestroy()
		{
			// The helper is null if Start never ran.
			if (eventAnimationHelper != null)
			{
				eventAnimationHelper.OnAnimationFinished -= OnEventAnimationFinished;
			}
		}

		private void Update()
		{
			eventAnimationHelper.Update();

			if (isFlying)
			{
				if (currentFlightDuration > 0)
				{
					// The flap push only applies while the flap window lasts. At 60 fps with
					// flyPower 24, each frame adds about 39.8.
					rigidBody.AddForce(Vector3.up * flyPower * 60f * Time.deltaTime * 1.66f, ForceMode.Force);
				}
			}

			if (isFalling)
			{
				// The dive push applies every frame isFalling is true, with the same scaling as
				// the flap.
				rigidBody.AddForce(Vector3.down * fallPower * 60f * Time.deltaTime * 1.66f, ForceMode.Force);
			}

			// Clamped so that the checks for > 0 and <= 0 stay meaningful.
			currentFlightDuration -= Time.deltaTime;

			if (currentFlightDuration < 0f)
			{
				currentFlightDuration = 0f;
			}

			if (!DragonStatus.Instance.IsRide)
			{
				boredom += boredomIncrease;
				// Feeds the animator's Boredom parameter while the dragon is not ridden.
				animator.SetFloat("Boredom", boredom);
			}

			flyupDuration -= Time.deltaTime;
			flyupDuration = Mathf.Max(flyupDuration, 0f);

			// Airborne order: diving gives Swoop. Gliding needs forward input above 0.1, flying,
			// and both the flap window and flyupDuration over; otherwise the result is AirIdle. A
			// flap therefore delays FlyGlid by at least 1.2 s.
			if (!IsGrounded)
			{
				if (isFalling)
				{
					RideDragonMotion = DragonRideControlManager.RideDragonMotionType.Swoop;
				}
				else if (forwardAnimValue > 0.1f && isFlying && currentFlightDuration <= 0f && flyupDuration <= 0f)
				{
					RideDragonMotion = DragonRideControlManager.RideDragonMotionType.FlyGlid;
				}
				else
				{
					RideDragonMotion = DragonRideControlManager.RideDragonMotionType.AirIdle;
				}
			}
			else if (forwardAnimValue > 0f)
			{
				RideDragonMotion = DragonRideControlManager.RideDragonMotionType.Run;
			}
			else
			{
				RideDragonMotion = DragonRideControlManager.RideDragonMotionType.Idle;
			}
		}

		private void FixedUpdate()
		{
			// Vertical speed is kept aside, so capping only the horizontal part leaves falls and
			// climbs untouched.
			float velocityY = rigidBody.velocity.y;

			// XZのみ足しきで計算する (滑空の計算をするため)
			Vector3 velocityXZ = rigidBody.velocity;
			velocityXZ.y = 0;
			float velocityXZMagnitude = velocityXZ.magnitude;

			float glideSpeedScaleRate = 1f;
			if (RideDragonMotion == DragonRideControlManager.RideDragonMotionType.FlyGlid)
			{
				glideSpeedScaleRate = glideSpeedScale;
			}

			// For example, with maxMoveSpeed 2 the cap is 2 normally and 6 while gliding.
			float managementphaseSpeed = maxMoveSpeed * glideSpeedScaleRate;

			if (velocityXZMagnitude > managementphaseSpeed)
			{
				// Rescales to the cap, keeping direction and restoring the original y.
				velocityXZ = velocityXZ.normalized * managementphaseSpeed;
				velocityXZ = new Vector3(velocityXZ.x, velocityY, velocityXZ.z);
				rigidBody.velocity = velocityXZ;
			}
			else
			{
				Vector3 InputXZ = storeMove;
				InputXZ.y = 0;
				float inputDirMagnitude = InputXZ.magnitude;

				// For example, stored input of length 0.1 with minMoveSpeed 0.35 sets horizontal
				// velocity to 0.35 in that direction. Zero input is left alone.
				if (inputDirMagnitude > 0f && inputDirMagnitude < minMoveSpeed)
				{
					InputXZ = InputXZ.normalized * minMoveSpeed;
					InputXZ = new Vector3(InputXZ.x, velocityY, InputXZ.z);
					rigidBody.velocity = InputXZ;
				}
			}

			UpdateCurrentSpeed();
		}

		/// <summary>
		/// Animation event entry point. Only the text before the first '@' selects the action, so
		/// "FootSteps@x" acts as "FootSteps".
		/// </summary>
		public void MotionEffectEvents(string type)
		{
			// コールのような特殊モーションが始まった瞬間にアニメーションイベントが呼び出される場合がある.
			// ロード中のアニメーションイベントは威力を発揮出来ないため処理をスキップする.
			if (GameStartPrefabInstantiator.Instance.IsLoading)
			{
				return;
			}
			else if (SceneSequencer.Instance.IsLoading)
			{
				return;
			}

			string[] eventArgs = type.Split('@');
			type = eventArgs[0];
			
			switch (type)
			{
				case "Tackle":
					{
						SEPlayer.Instance.PlayDragonMotionSE(audioSource, SEPlayer.Channel.kStandard, SEPlayer.DragonMotionSE.kTackle, DragonStatus.Instance.CurrentDragonPhase);
						break;
					}
				case "Smash":
					{
						SEPlayer.Instance.PlayDragonMotionSE(audioSource, SEPlayer.Channel.kStandard, SEPlayer.DragonMotionSE.kSmash, DragonStatus.Instance.CurrentDragonPhase);
						break;
					}
				case "Eat":
					{
						SEPlayer.Instance.PlayDragonMotionSE(audioSource, SEPlayer.Channel.kStandard, SEPlayer.DragonMotionSE.kEat, DragonStatus.Instance.CurrentDragonPhase);
						break;
					}
				case "DragonEmotionCry":
					{
						SEPlayer.Instance.PlayDragonMotionSE(audioSource, SEPlayer.Channel.kStandard, SEPlayer.DragonMotionSE.kCall, DragonStatus.Instance.CurrentDragonPhase);
						break;
					}
				case "DragonEmotionStruggle":
					{
						DragonStatus.DragonPhase phase = DragonStatus.Instance.CurrentDragonPhase;
						// Only the Baby phase plays a struggle sound. Other phases play nothing.
						if (phase == DragonStatus.DragonPhase.Baby)
						{
							SEPlayer.Instance.RandomVersionSE(audioSource, SEPlayer.Channel.kStandard, "DragonStruggle", 5);
						}
						break;
					}
				case "DragonEmotionJoy":
					{

						SEPlayer.Instance.PlayDragonMotionSE(audioSource, SEPlayer.Channel.kStandard, SEPlayer.DragonMotionSE.kJoy, DragonStatus.Instance.CurrentDragonPhase);
						break;
					}
				case "DragonEmotionAngry":
					{
						SEPlayer.Instance.PlayDragonMotionSE(audioSource, SEPlayer.Channel.kStandard, SEPlayer.DragonMotionSE.kAngry, DragonStatus.Instance.CurrentDragonPhase);
						break;
					}
				case "DragonEmotionSad":
					{
						SEPlayer.Instance.PlayDragonMotionSE(audioSource, SEPlayer.Channel.kStandard, SEPlayer.DragonMotionSE.kSad, DragonStatus.Instance.CurrentDragonPhase);
						break;
					}
				case "FootSteps":
					{
						// Below a currentSpeed of 1, footsteps are silent and spawn nothing.
						if (currentSpeed < 1f)
						{
							break;
						}

						// どのキャラか?
						SEPlayer.FootStepCharaType charaType = SEPlayer.FootStepCharaType.kDragonFollow;
						if(DragonStatus.Instance.IsRide)
						{
							switch(DragonStatus.Instance.CurrentDragonPhase)
							{
								case DragonStatus.DragonPhase.Young:
									charaType = SEPlayer.FootStepCharaType.kDragon03;
									break;
								case DragonStatus.DragonPhase.Adult:
									charaType = SEPlayer.FootStepCharaType.kDragon04;
									break;
							}
						}

						// Rain counts only when in the field.
						bool isRainy = Weather.HasWeatherFlag(Weather.Instance.CurrentWeather, WeatherFlags.Rainy) && SceneSequencer.IsInField();
						Utility.FootStepResult resultType = Utility.CheckFootStepResult(transform.position, groundCheckDistance);

						bool isRunMode = currentSpeed >= maxMoveSpeed;
						bool isSLDragon =
							DragonStatus.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Young ||
							DragonStatus.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Adult;

						// Grass running spawns mud for Young/Adult, splash in rain, else grass.
						// Road spawns only mud or splash. Sand uses smoke as its dry fallback.
						// Other plays the stone sound with no effect.
						switch (resultType)
						{
							case Utility.FootStepResult.Grass:
								SEPlayer.Instance.PlayFootSteps(audioSource, SEPlayer.Channel.kStandard, charaType, SEPlayer.FootStepGroundType.kGrass, isRainy);
								if (isRunMode)
								{
									if (isSLDragon)
									{
										if (runMudEffectPrefab)
										{
											GameObject.Instantiate(runMudEffectPrefab, transform.position, transform.rotation, transform.parent);
										}
									}
									else if (isRainy)
									{
										if (runSplashEffectPrefab)
										{
											GameObject.Instantiate(runSplashEffectPrefab, transform.position, transform.rotation, transform.parent);
										}
									}
									else
									{
										if (runGrassEffectPrefab)
										{
											GameObject.Instantiate(runGrassEffectPrefab, transform.position, transform.rotation, transform.parent);
										}
									}
								}
								break;
							case Utility.FootStepResult.Road:
								SEPlayer.Instance.PlayFootSteps(audioSource, SEPlayer.Channel.kStandard, charaType, SEPlayer.FootStepGroundType.kRoad, isRainy);
								if (isRunMode)
								{
									if (isSLDragon)
									{
										if (runMudEffectPrefab)
										{
											GameObject.Instantiate(runMudEffectPrefab, transform.position, transform.rotation, transform.parent);
										}
									}
									else if (isRainy)
									{
										if (runSplashEffectPrefab)
										{
											GameObject.Instantiate(runSplashEffectPrefab, transform.position, transform.rotation, transform.parent);
										}
									}
								}
								break;
							case Utility.FootStepResult.Sand:
								SEPlayer.Instance.PlayFootSteps(audioSource, SEPlayer.Channel.kStandard, charaType, SEPlayer.FootStepGroundType.kSand, isRainy);
								if (isRunMode)
								{
									if (isSLDragon)
									{
										if (runMudEffectPrefab)
										{
											GameObject.Instantiate(runMudEffectPrefab, transform.position, transform.rotation, transform.parent);
										}
									}
									else if (isRainy)
									{
										if (runSplashEffectPrefab)
										{
											GameObject.Instantiate(runSplashEffectPrefab, transform.position, transform.rotation, transform.parent);
										}
									}
									else
									{
										if (runSmokeEffectPrefab)
										{
											GameObject.Instantiate(runSmokeEffectPrefab, transform.position, transform.rotation, transform.parent);
										}
									}
								}
								break;
							case Utility.FootStepResult.Other:
								SEPlayer.Instance.PlayFootSteps(audioSource, SEPlayer.Channel.kStandard, charaType, SEPlayer.FootStepGroundType.kStone, isRainy);
								break;
						}
						break;
					}
			}
		}

		/// <summary>
		/// Same loading guard as MotionEffectEvents, then plays the named sound once.
		/// </summary>
		public void PlaySEEvents(string name)
		{
			// コールのような特殊モーションが始まった瞬間にアニメーションイベントが呼び出される場合がある.
			// ロード中のアニメーションイベントは威力を発揮出来ないため処理をスキップする.
			if (GameStartPrefabInstantiator.Instance.IsLoading)
			{
				return;
			}
			else if (SceneSequencer.Instance.IsLoading)
			{
				return;
			}

			SEPlayer.Instance.PlayOneShot(audioSource, SEPlayer.Channel.kStandard, name);
		}

		/// <summary>
		/// Only logs a message. No sound is played.
		/// </summary>
		public void PlayRandomVersionSEEvents(string name)
		{
			Debug.Log("PlayRandomVersionSEEvents no support");
		}

		public void PlayOneByOneSEEvents(string name)
		{
			Debug.Log("PlayOneByOneSEEvents no support");
		}

		public void OnAnimatorStateEnter(AnimatorStateInfo stateInfo)
		{
		}

		public void OnAnimatorStateExit(AnimatorStateInfo stateInfo)
		{
		}

		public void OnAnimatorStateUpdate(AnimatorStateInfo stateInfo)
		{
		}

		/// <summary>
		/// EventAnimationが終了したときのコールバック.
		/// </summary>
		/// <param name="clipName">Clip name.</param>
		public void OnEventAnimationFinished(string clipName)
		{
			// Ignores finish callbacks while no event is set or a loop is running.
			if (currentEventActionType != EventActionType.None && !isRunningLoopAnimation)
			{
				// Matches by substring. For example, with "@Joy" configured, any clip name
				// containing "@Joy" ends the one-shot.
				if (clipName.IndexOf(GetEventActionAnimationName(currentEventActionType)) >= 0)
				{
					// 一回クリップのアニメーション終了か.
					EventAnimationEnd();

					currentEventActionType = EventActionType.None;
				}
			}
		}

		/// <summary>
		/// Move.
		/// </summary>
		/// <param name="move">移動Vector</param>
		/// <param name="isJump">ジャンプ</param>
		/// <param name="isFall">落下</param>
		/// <param name="roll">滑空時のロール値</param>
		public override void Move(Vector3 move, bool isJump = false, bool isFall = false, float roll = 0f)
		{
			// 滑空地上着地の場合はFinalIKの設定切り替えやその他着地時に一時的に処理を行うのでここを覚えておく
			bool isPrevGrounded = isGrounded;

			// isPrevGrounded was captured before this check, so a false-to-true change below marks
			// a landing.
			CheckGround();

			if (isGrounded)
			{
				// Touching the ground ends flight.
				isFlying = false;
			}

			if (move.magnitude > 0f)
			{
				boredom = 0f;
			}
			else
			{
				// With no input, MoveEnd zeroes horizontal velocity when grounded and clears
				// storeMove.
				MoveEnd();
			}

			if (move.magnitude > 1f)
			{
				// Inputs longer than 1 are cut to unit length, so diagonals are not faster.
				move.Normalize();
			}

			move = Vector3.ProjectOnPlane(move, groundNormal);
			// FixedUpdate reads the projected input for its minimum-speed check.
			storeMove = move;

			float glideSpeedScaleRate = 1f;
			if (RideDragonMotion == DragonRideControlManager.RideDragonMotionType.FlyGlid)
			{
				glideSpeedScaleRate = glideSpeedScale;
			}
			
			// 本来AddForceはrigidBody.mass * velocity / Time.deltaTime 
			// にすると指定した速度になるはず
			rigidBody.AddForce(move * speed / Time.deltaTime * glideSpeedScaleRate);

			if (RideDragonMotion == DragonRideControlManager.RideDragonMotionType.FlyGlid)
			{
				foreach (TrailRenderer trailRenderer in trailRenderers)
				{
					// A trail with no end width is cleared first, so old points don't reappear
					// when it grows.
					if (trailRenderer.endWidth <= 0f)
					{
						trailRenderer.Clear();
					}
					
					trailRenderer.startWidth = trailRendererStartWidth;
					// End width grows by deltaTime per call, so a target of 0.5 takes about 0.5 s
					// to reach.
					trailRenderer.endWidth = Mathf.Clamp(trailRenderer.endWidth + Time.deltaTime, 0f, trailRendererEndWidth);
				}
				
				if (!isValidTrail)
				{
					SEPlayer.Instance.PlayLoop(SEPlayer.LoopChannel.kStandard, SEPlayer.Key.kDragonWindNoise, trailRendererTime);
					isValidTrail = true;
				}
			}
			else
			{
				foreach (TrailRenderer trailRenderer in trailRenderers)
				{
					// Outside a glide, the start width shrinks at the same rate and the end width
					// drops to 0 at once.
					trailRenderer.startWidth = Mathf.Clamp(trailRenderer.startWidth - Time.deltaTime, 0f, trailRendererStartWidth);
					trailRenderer.endWidth = 0f;
				}

				if (isValidTrail)
				{
					// Stops the wind noise with a 0.5 fade, once per glide end.
					SEPlayer.Instance.Stop(SEPlayer.LoopChannel.kStandard, true, 0.5f);
					isValidTrail = false;
				}
			}

			currentFlyupWaitTime -= Time.deltaTime;
			// Counts down the gap between flaps.
			currentFlyupWaitTime = Mathf.Clamp01(currentFlyupWaitTime);

			// スタミナ持続回復に関わる処理.
			{
				float restRate = 1f;
				if (isGrounded)
				{
					// ドラゴンを地面に下ろしている場合の回復追加効果取得.
					restRate *= DragonStatus.Instance.GetGroundedStaminaAutotherapyRate();
				}
				
				// 回復はプラス値なので逆数を入力する仕組み.
				DragonStatus.Instance.DecStamina(-DragonStatus.Instance.GetStaminaAutotherapy() * restRate * Time.deltaTime);
			}

			// うねり判定.
			isFalling = false;

			if (!isGrounded)
			{
				// 以下の場合は飛行不可.
				// ・スタミナが不足している時
				// ・フライアップ保留時間残りが残っている時
				bool isEnableFlyup = 
					DragonStatus.Instance.GetStamina() < DragonStatus.Instance.GetFlyNeedStamina() ||
					currentFlyupWaitTime > 0f;

				// A flap needs jump input while airborne. It costs the flap stamina and 1 health,
				// restarts all flight timers, and resets gravity scale to 1.
				if (isJump && !isEnableFlyup)
				{
					// ドラゴンの飛行を許可.
					DragonStatus.Instance.DecStamina(DragonStatus.Instance.GetFlyNeedStamina());
					DragonStatus.Instance.DecHealth(1);

					DragonStatus.Instance.ExecuteDragonAction(DragonStatus.StatusType.Wing);

					isFlying = true;
					currentFlightDuration = flightDuration;

					currentGravityScale = 1;
					currentFlyupWaitTime = flyupWaitTime;
					flyupDuration = flyupDurationTime;

					if (flyupEffect)
					{
						Quaternion rotation = Quaternion.identity;
						Vector3 velocityXZ = rigidBody.velocity;
						velocityXZ.y = 0;

						// A squared magnitude above 1 means horizontal speed above 1. The effect
						// is then tilted 40 degrees about the dragon's right axis.
						if (velocityXZ.sqrMagnitude > 1f)
						{
							rotation = Quaternion.AngleAxis(40f, transform.right);
						}

						flyupEffect.transform.position = transform.position;
						flyupEffect.transform.rotation = rotation;
						flyupEffect.GetComponentInChildren<ParticleSystem>().Play();
					}
					
					SEPlayer.Instance.PlayOneShot(audioSource, SEPlayer.Channel.kStandard, SEPlayer.Key.kDragonRising);
				}

				if (isFall)
				{
					int layerMask = 1 << LayerMask.NameToLayer("Water");
					// The ray starts half of airGroundCheckDistance above the body. With a
					// distance of 2, it runs from 1 above to 1 below the position.
					Vector3 p1 = transform.position + Vector3.up * airGroundCheckDistance * 0.5f; // カエル跳ね防止のため移動量分高い部分から調べる
					Vector3 dir = Vector3.down;

					// A dive only starts when no Water-layer collider is in that span.
					if (!Physics.Raycast(p1, dir, airGroundCheckDistance, layerMask))
					{
						isFalling = true;
					}
				}
			}

			if (isGrounded)
			{
				// 着地時にダッシュエフェクトが出るなどの処理が
				// 飛行中だけに引っかかるように修正
				if (!isPrevGrounded && DragonStatus.Instance.IsRide)
				{
					if(DragonStatus.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Young)
					{

						// Young has its own landing sound. Every other phase uses the adult one.
						SEPlayer.Instance.PlayOneShot(audioSource, SEPlayer.Channel.kStandard, SEPlayer.Key.kDragonLandingYoung);
					}
					else
					{
						SEPlayer.Instance.PlayOneShot(audioSource, SEPlayer.Channel.kStandard, SEPlayer.Key.kDragonLandingAdult);
					}

					if (flyEffect)
					{
						flyEffect.transform.position = transform.position + landingEffectOffset;
						flyEffect.transform.rotation = Quaternion.identity;
						flyEffect.GetComponentInChildren<ParticleSystem>().Play();
					}
				}

				if (isJump)
				{
					// Ground jump impulse. It marks the dragon airborne at once and switches to
					// the air check distance.
					rigidBody.AddForce(Vector3.up * jumpPower, ForceMode.Impulse);
					isGrounded = false;
					groundCheckDistance = airGroundCheckDistance;

					if (flyEffect)
					{
						flyEffect.transform.position = transform.position;
						flyEffect.transform.rotation = Quaternion.identity;
						flyEffect.GetComponentInChildren<ParticleSystem>().Play();
					}
					
					// As with landing, only Young gets the young jump sound.
					if(DragonStatus.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Young)
					{
						SEPlayer.Instance.PlayOneShot(audioSource, SEPlayer.Channel.kStandard, SEPlayer.Key.kDragonJumpYoung);
					}
					else
					{
						SEPlayer.Instance.PlayOneShot(audioSource, SEPlayer.Channel.kStandard, SEPlayer.Key.kDragonJumpAdult);
					}
				}
			}
			else
			{
				{
					// Gravity scale ramps by addGravityScale * 2 per second up to maxGravityScale.
					currentGravityScale += addGravityScale * Time.deltaTime * 2f;
					currentGravityScale = Mathf.Min(currentGravityScale, maxGravityScale);
					float appliedGravityScale = isFlying ? currentGravityScale * flyingGravityScaleRate : currentGravityScale;
					// Subtracting Physics.gravity leaves only the part beyond 1x. For example,
					// flying with a scale of 2 applies 0.8x, so the extra force is -0.2g, a slight
					// lift.
					Vector3 extraGravityForce = Physics.gravity * appliedGravityScale - Physics.gravity;
					rigidBody.AddForce(extraGravityForce);

					if (isFlying)
					{
						groundCheckDistance = airGroundCheckDistance;
					}
					else
					{
						// When not flying, the default check distance is used only while
						// descending.
						groundCheckDistance = rigidBody.velocity.y < 0f ? defaultGroundCheckDistance : airGroundCheckDistance;
					}
				}
			}

			bool isGrounderEnable = isGrounded && isEnableFootIK && SceneSequencer.IsInField();
			// The grounder is toggled only when the wanted state changes. Its leg and foreleg IKs
			// are switched with it.
			if (grounder && isGrounderEnable != grounder.enabled)
			{
				foreach (IK ik in grounder.legs) ik.enabled = isGrounderEnable;
				foreach (IK ik in grounder.forelegs) ik.enabled = isGrounderEnable;
				grounder.enabled = isGrounderEnable;

				if (grounder.solver.pelvis != null)
				{
					// The position is reset on every toggle. Root rotation is reset only on
					// disable.
					grounder.ResetPosition();

					if (!isGrounderEnable)
					{
						grounder.ResetRootRotation();
					}
				}
			}

			animator.SetBool("IsGrounded", isGrounded);
			forwardAnimValue = move.magnitude;
			// Forward is damped over 0.1 s. The undamped value is kept for Update's motion choice.
			animator.SetFloat("Forward", forwardAnimValue, 0.1f, Time.deltaTime);

			if (forwardAnimValue != 0)
			{
				// direction
				Vector3 direction = move;
				direction.y = 0;

				Vector3 up = Vector3.up;
				if (!isGrounded && RideDragonMotion == DragonRideControlManager.RideDragonMotionType.FlyGlid)
				{
					// Roll only sets the sign of the bank. For example, a negative roll gives up
					// (-0.3, 1, 0), about (-0.287, 0.958, 0) after normalizing, then rotated to
					// the dragon's yaw.
					if (roll < 0f)
					{
						// 左ロール
						up.x = -glideTilt;
					}
					else if (roll > 0f)
					{
						// 右ロール
						up.x = glideTilt;
					}
					
					up.Normalize();
					up = Quaternion.Euler(0f, transform.rotation.eulerAngles.y, 0f) * up;
				}

				// rotate
				Quaternion targetRotation = Quaternion.LookRotation(direction, up);
				float angle = Quaternion.Angle(transform.rotation, targetRotation);

				// if angle is zero, no rotations. This prevents NaN issues with the rotation. 
				if (angle != 0)
				{
					// Turns the Rigidbody a fraction of turnSpeed * deltaTime toward the target
					// each call.
					rigidBody.rotation = Quaternion.Slerp(transform.rotation, targetRotation, turnSpeed * Time.deltaTime);
				}
			}
			else
			{
				// 一定値以下になったらキャラに向きを進行方向に戻す.
				{
					// With no input, pitch and roll ease back to level while yaw is kept.
					Quaternion targetRotation = Quaternion.Euler(0f, transform.rotation.eulerAngles.y, 0f);
					rigidBody.rotation = Quaternion.Slerp(transform.rotation, targetRotation, turnSpeed * Time.deltaTime);
				}
			}
		}

		/// <summary>
		/// 移動処理の終了処理.
		/// </summary>
		public void MoveEnd()
		{
			// Horizontal velocity is zeroed only on the ground, so airborne momentum survives.
			// storeMove is always cleared.
			if (isGrounded)
			{
				// Y軸速度保持.
				float velocityY = rigidBody.velocity.y;

				{
					// X Zは０にする.
					Vector3 velocity = new Vector3(0, velocityY, 0);
					rigidBody.velocity = velocity;
				}
			}

			storeMove = Vector3.zero;
		}

		/// <summary>
		/// NavMeshの経路をジャンプする際に再生スピードを合わせる.
		/// </summary>
		/// <param name="navMeshAgent"></param>
		public void NavMeshJump(UnityEngine.AI.NavMeshAgent navMeshAgent)
		{
			// 目標地点と現在地点からジャンプモーションの時間を計算し、アニメーションスピードを補正しています.
			// アニメーションの移動力と、nvaMeshAgentの移動スピードが同じであることが前提です.

			if (navMeshAgent.isOnOffMeshLink)
			{
				// アニメーション、パラメータを調整するのは最初の1回.
				if (!animator.GetBool("IsJump"))
				{
					Vector3 deltaPos = navMeshAgent.currentOffMeshLinkData.endPos - transform.position;
					float moveTime = deltaPos.magnitude / (navMeshAgent.speed * 2f);
					// For example, 4 units to the link end at agent speed 1 gives moveTime 2. A 1
					// s jump clip then plays at animator speed 0.5.
					animator.speed = jumpAnimationTime / moveTime;
				}

				animator.SetBool("IsJump", true);
			}
			else
			{
				animator.SetBool("IsJump", false);
				// Off the link, jump is cleared and normal playback speed is restored.
				animator.speed = 1f;
			}
		}

		public void ResetState()
		{
			// 特殊モーション再生中ならリセット.
			if (isRunningLoopAnimation)
			{
				LoopActionStop();
			}

			// アニメーションパラメータのリセット.
			bool isPrevGrounded = animator.GetBool("IsGrounded");

			// Clears every animator parameter to false or 0. IsGrounded is then restored from its
			// value before the reset.
			for (int i = 0; i < animator.parameterCount; i++)
			{
				AnimatorControllerParameter parameter = animator.GetParameter(i);

				switch (parameter.type)
				{
					case AnimatorControllerParameterType.Bool:
						animator.SetBool(parameter.nameHash, false);
						break;
					case AnimatorControllerParameterType.Float:
						animator.SetFloat(parameter.nameHash, 0);
						break;
					case AnimatorControllerParameterType.Int:
						animator.SetInteger(parameter.nameHash, 0);
						break;
					case AnimatorControllerParameterType.Trigger:
						animator.SetBool(parameter.nameHash, false);
						break;
				}
			}

			animator.SetBool("IsGrounded", isPrevGrounded);
		}

		public void ResetGrounder()
		{
			// Skipped when there is no grounder or its solver has no pelvis.
			if (grounder != null && grounder.solver.pelvis != null)
			{
				grounder.ResetPosition();
			}
		}

		// ドラゴンStatus用関数

		/// <summary>
		/// アニメーターレイヤーのウェイトを編集.
		/// </summary>
		/// <param name="layerName"></param>
		public void SetAnimatorLayerWeight(string layerName, float weight)
		{
			if (animator)
			{
				// Looks up the layer by name on each call.
				animator.SetLayerWeight(animator.GetLayerIndex(layerName), weight);
			}
		}

		/// <summary>
		/// 移動が可能か.入力制限中か.
		/// </summary>
		public bool IsEnableMove()
		{
			AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
			// Movement is disallowed while base layer 0 is in either event clip state.
			return !animatorStateInfo.IsName("EventBaseClip0") && !animatorStateInfo.IsName("EventBaseClip1");
		}
	}
}
