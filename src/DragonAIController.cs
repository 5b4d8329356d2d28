/*
 * Runs a dragon companion by following a PlayMaker state machine. Each Update reads the FSM's
 * active state name. When that name changes, Update stops the running coroutine and starts the
 * coroutine for the new name. Each coroutine sets the internal State, steers the NavMeshAgent,
 * plays actions through DragonCharacterMovement and ends by sending an FSM event, which PlayMaker
 * uses to pick the next state. Public instruction methods store a target and force the FSM into a
 * state, except while a field-object action is running. FixedUpdate turns the agent's desired
 * velocity into movement. Outside the field, Young and Adult dragons skip the FSM and are placed
 * at the bed or the start point according to the game hour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using HutongGames.PlayMaker;
using UnityEngine.Events;
using BRIMELIN;

namespace BRIMELIN {
	// DragonでのAI制御
	public class DragonAIController : MonoBehaviour {
		//----------------------------------------
		// 公開変数：

		// 挙動
		public enum State
		{
			/// <summary>
			/// None is the value StopState leaves behind once a coroutine is stopped, and the value
			/// DragonHeadUpdate sets on waking. The other values are set by SetState at the start
			/// of the coroutine with the matching name.
			/// </summary>
			None = -1,
			FollowPlayer = 0,				// プレイヤー追従中
			FoolAround,                     // うろうろしている
			CheckMoveInterestedObject,		// 気になるオブジェクトに移動できるか確認中
			MoveInterestedObject,			// 気になるオブジェクトに移動中
			SniffInterestedObject,			// 気になるオブジェクトの匂いを嗅いでいる
			ShortBreak,						// 短い休憩中
			Rest,							// 休憩
			Call,                           // プレイヤーに呼ばれた
			FieldObjectAttack,				// フィールド上のオブジェクトに攻撃
			FieldObjectSearch,				// フィールド上のオブジェクトを探す
			FieldObjectBite,				// フィールド上のオブジェクトを噛んで持ってくる
			FindDragonAutoAction,			// 自動パラメータアクション判定のためにドラゴンを探す
			FindDragonBiteAction,			// 自動噛みつきアクション判定のためにドラゴンを探す
			EventAction,                    // プレイヤーとのインタラクションイベントアクション
			GotoBed,						// ベッドに移動
			Sleep,							// 就寝
		};

		//----------------------------------------
		// 公開変数：

		// 歩行時速度倍率
		[SerializeField, Range(0.0f, 1.0f)]
		private float walkRate = 0.5f;

		// 疲労時速度低下倍率
		[SerializeField, Range(0.0f, 1.0f)]
		private float tiredRate = 0.2f;

		// ターゲットに対する視線の高さオフセット
		[SerializeField]
		private Vector3 targetLookAtOffset = new Vector3(0.0f, 0.5f, 0.0f);

		// プレイヤーから離れる度合いの倍率
		[SerializeField]
		private float moveDestinationRate = 1.0f;

		// 感情表現エフェクト種類
		public enum EmotionEffectType
		{
			/// <summary>
			/// Each value indexes emotionEffects through an int cast, so the order here must match
			/// the order of the serialized effects array.
			/// </summary>
			Joy = 0,
			Angry,
			Sad,
			Sleep,
			Notice,
			/// <summary>
			/// Num is the count of real effect types and sizes emotionEffects; it is never played.
			/// </summary>
			Num,
		}

		/// <summary>
		/// Length is Num (five slots: Joy, Angry, Sad, Sleep, Notice). PlayEmotionEffect and the
		/// coroutines index it directly, so every slot must be filled in the inspector.
		/// </summary>
		[SerializeField]
		private EmotionEffect[] emotionEffects = new EmotionEffect[(int)EmotionEffectType.Num];

		// 噛み付けるオブジェクトを配置するボーンの名前
		[SerializeField]
		private string jawName = "Jaw";

		// 攻撃の種類
		// Tackle : 体当たり
		// Shake : 揺さぶる
		public enum AttackType
		{
			/// <summary>
			/// FieldObjectAttack plays the Tackle animation for Tackle and the Shake animation for
			/// every other value.
			/// </summary>
			Tackle = 0,
			Shake,
		};

		// 就寝時間
		[SerializeField]
		private int bedTimeHours = 21;

		// 起床時間
		[SerializeField]
		private int getupTimeHours = 7;

		// ワープ開始距離
		[SerializeField]
		private float warpDistance = 20.0f;

		// ワープ目標地点のプレイヤーからの距離
		[SerializeField]
		private float warpPointDistance = 3.0f;

		// 攻撃アクションの攻撃判定タイミング
		[System.NonSerialized]
		public UnityEvent attackActionCallback = new UnityEvent();

		// プレイヤーついていくアクションのプレイヤーについて配置換え開始タイミング
		[System.NonSerialized]
		public UnityEvent followPlayerCallback = new UnityEvent();

		// 噛みつきアクションの噛みつけタイミング
		[System.NonSerialized]
		public UnityEvent biteActionCallback = new UnityEvent();

		//----------------------------------------
		// 公開アクセサ：

		public bool IsEnableControll { get { return isEnableControll; } set { isEnableControll = value; } }

		/// <summary>
		/// Write-only. FollowPlayer, Rest, FoolAround, EventAction, GetInterestedObject,
		/// LookAtPosition and the warp check all dereference target, so it must be assigned before
		/// the FSM enters those states.
		/// </summary>
		public Transform Target { set { target = value; } }

		public DragonStatus.DragonPhase Phase { get { return phase; } }

		/// <summary>
		/// Reflects the coroutine currently running, not the PlayMaker state name; between states
		/// it reads None.
		/// </summary>
		public State CurrentState { get { return state; } }

		public float TiredRate { get { return tiredRate; } }

		/// <summary>
		/// True only while a "FindDragonAutoAttackAction" FSM state is active; StartPlayMakerState
		/// sets it and StopState clears it.
		/// </summary>
		public bool IsFindAutoActionAttackOnly { get { return isFindAutoActionAttackOnly; } }

		/// <summary>
		/// Same as the attack-only flag, for the "FindDragonAutoSearchAction" state.
		/// </summary>
		public bool IsFindAutoActionSearchOnly { get { return isFindAutoActionSearchOnly; } }

		/// <summary>
		/// Derived from biteItem, so it turns false as soon as DropBiteItem clears the reference.
		/// </summary>
		public bool IsBiting { get { return (biteItem != null); } }

		//----------------------------------------
		// 非公開変数：

		// ドラゴン大人固有モデル
		[SerializeField]
		private GameObject modelPrefab;

		// プレイヤーとの差分位置
		private Vector3 actionTargetMoveOffset = Vector3.zero;

		// ドラゴンの成長フェーズ
		[SerializeField]
		private DragonStatus.DragonPhase phase;

		// 噛んだオブジェクトの位置オフセット
		[SerializeField]
		private Vector3 bitePositionOffset;

		// ベッドの位置
		[SerializeField]
		private Vector3 bedPosition;

		// プレイヤーの位置
		private Transform target;
        /// <summary>
        /// When false, Update still refreshes animator layers and the held item, but it stops
        /// before FSM syncing, and FixedUpdate feeds zero movement. FieldObjectSearch turns it off
        /// during its creep animation.
        /// </summary>
        private bool isEnableControll = true;

        // navMeshAgent
        private NavMeshAgent navMeshAgent;

        /// <summary>
        /// Executes every animation and movement request; fetched in Start, so it is null during
        /// the first OnEnable.
        /// </summary>
        private DragonCharacterMovement dragonCharacterMovement;

		/// <summary>
		/// May be null when no such component exists in the scene; GetInterestedObject then returns
		/// null.
		/// </summary>
		private DragonInterestPointManager dragonInterestPointManager;

		/// <summary>
		/// Assigned only by CheckMoveInterestedObject; MoveInterestedObject, SniffInterestedObject
		/// and LookAtPosition read it afterwards.
		/// </summary>
		private Transform interestedObject;

		// コルーチン実行中判定
		private bool isRunning;

		// 実行中のコルーチン
		private IEnumerator stateCoroutine;

		// 現在の内部ステート
		private State state;

		// 前回のplayMakerのステート名
		private string oldPlayMakerStateName = string.Empty;

		// うろうろ線
		private float[] foolAroundGradients;

		// プレイヤーから一定距離離れていると諦める時間
		private float followGiveUpTime = 5.0f;

		// プレイヤー間隔
		private readonly float followPlayerDistance = 0.5f;
		/// <summary>
		/// Used instead of the scaled follow distance for Young and Adult dragons when they were
		/// not called, and not multiplied by moveDestinationRate.
		/// </summary>
		private readonly float overYoungFollowPlayerDistance = 3.0f;

		// 気になるオブジェクトに移動を開始する距離
		private readonly float moveInterestedObjectDistance = 0.5f;

		// 短い休憩に掛かる時間
		private readonly float shortBreakWaitTime = 10.0f;

		// 呼ばれたアクションにかかる時間
		private readonly float callWaitTime = 2.0f;

		// 疲労アクションにかかる時間
		private readonly float tiredActionWaitTime = 4.0f;

		// 疲労時のアニメーションブレンド目標値
		private readonly float tiredBlendWeight = 0.8f;

		// 疲労時のアニメーションブレンド速度
		private readonly float tiredBlendSpeed = 0.1f;

		// 疲労時のアニメーションブレンド調整値
		private readonly float tiredBlendClampGap = 0.01f;

		// 気になるオブジェクト発見範囲
		private readonly float interestedObjectFindDistance = 8.0f;

		// 安眠時の起きだす距離
		private readonly float restWakeupDistance = 7.0f;

		// 安眠時の起きだす距離判定の間隔
		private readonly float restWakeupCheckInterval = 1.0f;

		// 安眠時に起きない最長時間
		private readonly float restWakeupCheckMaxTime = 30.0f;

		// うろうろ開始時の角度のランダム範囲
		private readonly float foolAroundStartGapMin = 30.0f;
		/// <summary>
		/// The fool-around line is turned by -90 degrees plus or minus 30 to 40 degrees from the
		/// direction away from the player.
		/// </summary>
		private readonly float foolAroundStartGapMax = 40.0f;

		// うろうろし行動の実施時間
		private readonly float foolAroundMaxTime = 12.0f;

		// うろうろしている時のX座標範囲
		private readonly float foolAroundGradientRangeX = 0.1f;

		// うろうろしている時のZ座標範囲
		private readonly float foolAroundGradientRangeZ = 5.0f;

		// うろうろ時の回転角度のランダム範囲
		private readonly float foolAroundGapMin = 0.0f;
		/// <summary>
		/// Per-frame turn of the fool-around line in degrees, with the same sign as the start
		/// offset.
		/// </summary>
		private readonly float foolAroundGapMax = 0.2f;

		// 走り出す距離の倍率
		private readonly float runDistanceRateShort = 0.2f;
		/// <summary>
		/// The three rates scale a base run distance of 4.0 in UpdateNavMeshAgentSpeed: Short gives
		/// 0.8, Middle 1.6, Long 4.0.
		/// </summary>
		private readonly float runDistanceRateMiddle = 0.4f;
		private readonly float runDistanceRateLong = 1.0f;
		/// <summary>
		/// SetState resets this to Long, so a coroutine that wants a shorter run threshold must
		/// assign it after calling SetState.
		/// </summary>
		private float runDistanceRate = 1.0f;

		// プレイヤーに呼ばれたか
		private bool isPlayerCall;

		// アクション対象
		private Transform actionTarget;

		// 目標値まで満たない差分移動できる範囲
		private float actionTargetMoveAreaSize;

		// 攻撃時の攻撃アクションの種類
		private AttackType attackType;

		// 攻撃アクションで攻撃対象が移動したら追いかける
		private bool isFollowMovingTarget;

        // 疲労アクションなどのイベントアクション種類
        private DragonCharacterMovement.EventActionType currentEventActionType = DragonCharacterMovement.EventActionType.None;

		//----------------------------------------
		// 動作区間：

		// 初期化
		void Awake() {
			// settingからファーストモデルを削除して、変数で指定したモデルを生成する
			if (modelPrefab) {
				// Finds an existing child with the prefab's name so the setup does not end up with
				// two models.
				GameObject firstModel = null;
				foreach (Transform child in transform) {
					if (child.name == modelPrefab.name) {
						firstModel = child.gameObject;
						break;
					}
				}
				if (firstModel) {
					// DestroyImmediate removes the old copy at once rather than at the end of the
					// frame, so only the new instance carries that name afterwards.
					DestroyImmediate(firstModel);
				}

				// The new model gets a zero local transform and the prefab's own name, not the
				// "(Clone)" suffix Instantiate adds.
				GameObject model = GameObject.Instantiate(modelPrefab);
				model.transform.parent = transform;
				model.transform.localPosition = Vector3.zero;
				model.transform.localEulerAngles = Vector3.zero;
				model.transform.localScale = Vector3.one;
				model.name = modelPrefab.name;
			}
		}

		/// <summary>
		/// Source of the active state name, the variables pushed each Update and the target of
		/// every Fsm.Event and SetState call.
		/// </summary>
		PlayMakerFSM playMaker;

		// 自動アクション判定の種類限定
		private bool isFindAutoActionAttackOnly, isFindAutoActionSearchOnly;

		// アクション実行状態判定
		private bool isBite;
		/// <summary>
		/// Non-null while an item is held; Bite refuses a second item until DropBiteItem clears
		/// this.
		/// </summary>
		private GameObject biteItem;

		// 疲労時のアニメーションブレンド率
		private float currentTiredBlendWeight;

		// DragonHeadを任意で動かす際の判定
		private bool isRequestDragonHeadMove;

		/// <summary>
		/// Captured once in Start and used as the waking spot when DragonHeadUpdate moves the
		/// dragon out of bed.
		/// </summary>
		private Vector3 startPosition;

		// 休憩・就寝時にNavMeshAgentの回避優先度を変更する
		private int originNavMeshPriority;
		/// <summary>
		/// Ten below the agent's original priority. For NavMeshAgent a lower number means more
		/// important, so other agents give way to a resting or sleeping dragon.
		/// </summary>
		private int sleepNavMeshPriority;

		// 起動時のスリープアニメーションキャンセル
		private bool isDragonHeadSleepAnimCancel = false;


		/// <summary>
		/// Set by OnWillRenderObject during rendering and cleared at the end of Update, so Update
		/// reads whether the dragon was drawn in the previous frame.
		/// </summary>
		private bool isRendering;


		// 有効化時
		private void OnEnable() {
			// Forces DragonHeadUpdate to place the dragon once after each enable, even if the
			// sleep flag already matches the hour.
			isRequestDragonHeadMove = true;
			// At the first enable Start has not run yet; StopState returns early because nothing
			// is running, and the movement component is skipped because it is null.
			ResetState();
		}

		void Start() {
			navMeshAgent = GetComponent<NavMeshAgent>();
			dragonCharacterMovement = GetComponent<DragonCharacterMovement>();
			dragonInterestPointManager = Utility.FindComponent<DragonInterestPointManager>();
			// Rotation is left to DragonCharacterMovement, while the agent keeps moving the
			// position itself.
			navMeshAgent.updatePosition = true;
			navMeshAgent.updateRotation = false;

			playMaker = GetComponent<PlayMakerFSM>();

			startPosition = transform.position;
			originNavMeshPriority = navMeshAgent.avoidancePriority;
			// Example: original priority 50 gives a sleep priority of 40 during Rest and Sleep;
			// StopState and those coroutines restore 50.
			sleepNavMeshPriority = originNavMeshPriority - 10;

			// Makes the first DragonHeadUpdate after start pass the cancel flag to the sleep
			// animation calls; Update clears it after that call.
			isDragonHeadSleepAnimCancel = true;

			// The handler is removed in OnDestroy so the static event does not keep calling a
			// destroyed component.
			SceneSequencer.OnBeforeLoadScene += OnBeforeLoadScene;
		}

		// シーン遷移時のコールバック
		protected void OnDestroy() {
			SceneSequencer.OnBeforeLoadScene -= OnBeforeLoadScene;
		}

		private void OnBeforeLoadScene() {
			// The first DragonHeadUpdate after a scene change also cancels the sleep animation.
			isDragonHeadSleepAnimCancel = true;
		}

		// 視線を向けるか
		public bool IsLookAt() {
			return true;
		}

		// 視線の目標位置
		public Vector3 LookAtPosition() {
			// While going to or sniffing an interested object, the dragon looks at that object;
			// this assumes CheckMoveInterestedObject has set it.
			if (state == State.MoveInterestedObject || state == State.SniffInterestedObject) {
				return interestedObject.position;
			}
			if (actionTarget && state == State.FieldObjectAttack) {
				return actionTarget.position;
			}
			// Falls back to the player position raised by targetLookAtOffset, by default 0.5 up.
			return target.position + targetLookAtOffset;
		}


		// コルーチンの終了
		public void StopState() {
			// Without a running coroutine there is nothing to undo, so the shared flags below are
			// left as they are.
			if (!isRunning) {
				return;
			}

			StopCoroutine(stateCoroutine);
			stateCoroutine = null;
			// FieldObjectSearch turns off foot IK and control during its creep animation; when it
			// is interrupted, both are turned back on here.
			if (state == State.FieldObjectSearch) {
				dragonCharacterMovement.IsEnableFootIK = true;
				isEnableControll = true;
			}
			state = State.None;
			isRunning = false;

			isFindAutoActionAttackOnly = false;
			isFindAutoActionSearchOnly = false;

			// Undoes the lowered priority that Rest and Sleep set, in case they were cut off.
			navMeshAgent.avoidancePriority = originNavMeshPriority;

			// Cleared here, so PlayerCallReact must set it again after calling ResetState.
			isPlayerCall = false;
		}

		// コルーチンを終了して、playMakerの状態をリセット
		public void ResetState() {
			// Stops the coroutine first, then resets the movement component's action state and
			// grounder.
			StopState();

			if(dragonCharacterMovement) {
				dragonCharacterMovement.ResetState();
				dragonCharacterMovement.ResetGrounder();
			}
			// Clearing the stored name makes the next Update treat the FSM state as new and start
			// its coroutine again, even when the FSM name has not changed.
			oldPlayMakerStateName = string.Empty;
		}

		// 呼ばれているコルーチンをリセット可能か判定
		public bool IeEnableResetState() {
			// Field-object attack, search and bite are protected: while one runs, every
			// instruction method and RequestEmotion returns without doing anything.
			if(state == State.FieldObjectAttack || state == State.FieldObjectSearch || state == State.FieldObjectBite) {
				return false;
			}
			return true;
		}

		//--------------------------------
		// 攻撃命令
		public void AttackInstructions( Transform actTarget, Vector3 moveOffset, float areaSize, AttackType type, bool isTargetMoving = false ) {
			// 他の命令が実行されていたら無視する
			// リセット可能かどうかは呼ばれたコルーチンに依存する
			if (!IeEnableResetState()) {
				return;
			}

			// The target data is stored before ResetState because StopState does not clear it, and
			// the coroutine started on the next Update reads it.
			actionTarget = actTarget;
			actionTargetMoveOffset = moveOffset;
			actionTargetMoveAreaSize = areaSize;
			attackType = type;
			isFollowMovingTarget = isTargetMoving;

			ResetState();
			// Only the FSM changes here. FieldObjectAttack starts on the next Update, when the
			// state name differs from the cleared stored name.
			playMaker.Fsm.SetState("FieldObjectAttack");
		}

		//--------------------------------
		// 捜索命令
		public void SearchInstructions(Transform actTarget, Vector3 moveOffset, float areaSize) {
			// 他の命令が実行されていたら無視する
			// リセット可能かどうかは呼ばれたコルーチンに依存する
			if (!IeEnableResetState()) {
				return;
			}

			// Offset and area size set where the search coroutine stops: it stops at 0.1 plus
			// areaSize times moveDestinationRate.
			actionTarget = actTarget;
			actionTargetMoveOffset = moveOffset;
			actionTargetMoveAreaSize = areaSize;

			ResetState();
			playMaker.Fsm.SetState("FieldObjectSearch");
		}

		//--------------------------------
		// 接近噛みつき命令
		public void ApproachAndBiteInstructions(Transform actTarget, Vector3 moveOffset, float areaSize) {
			// 他の命令が実行されていたら無視する
			// リセット可能かどうかは呼ばれたコルーチンに依存する
			if (!IeEnableResetState()) {
				return;
			}

			// Same data flow as the attack order; FieldObjectBite parents the target to the jaw
			// once the dragon reaches it.
			actionTarget = actTarget;
			actionTargetMoveOffset = moveOffset;
			actionTargetMoveAreaSize = areaSize;

			ResetState();
			playMaker.Fsm.SetState("FieldObjectBite");
		}

		//--------------------------------
		// 呼ばれ命令
		// PlayerMoveから呼ばれた
		public void PlayerCallReact() {
			// 他の命令が実行されていたら無視する
			// リセット可能かどうかは呼ばれたコルーチンに依存する
			if (!IeEnableResetState()) {
				return;
			}

			ResetState();
			// Set after ResetState, which clears it. StartPlayMakerState passes it to
			// FollowPlayer, which then keeps the short follow distance for every phase.
			isPlayerCall = true;
			playMaker.Fsm.SetState("FollowPlayer");
		}

		//--------------------------------
		// 感情表現呼び出し
		public void RequestEmotion(int rank) {
			// 他の命令が実行されていたら無視する
			// リセット可能かどうかは呼ばれたコルーチンに依存する
			if (!IeEnableResetState()) {
				return;
			}

			ResetState();
			// The feedback is computed from rank before the branch, so both the FSM path and the
			// direct coroutine path react to the same result.
			DragonStatus.EatFeedback eatFeedback = SingletonMonoBehaviour<DragonStatus>.Instance.CheckEatFeedback(rank);
			if (playMaker) {
				switch (phase) {
					// Babies show Joy on Happy or Joy feedback and struggle otherwise; they have
					// no angry or sad reaction here.
					case DragonStatus.DragonPhase.Baby:
						if (eatFeedback == DragonStatus.EatFeedback.Happy || eatFeedback == DragonStatus.EatFeedback.Joy) {
							playMaker.Fsm.SetState("EmotionActionJoy");
						} else {
							playMaker.Fsm.SetState("StruggleAction");
						}
						break;
					// Boys have no sad reaction: any feedback that is not Happy or Joy plays
					// Angry.
					case DragonStatus.DragonPhase.Boy:
						if (eatFeedback == DragonStatus.EatFeedback.Happy || eatFeedback == DragonStatus.EatFeedback.Joy) {
							playMaker.Fsm.SetState("EmotionActionJoy");
						} else {
							playMaker.Fsm.SetState("EmotionActionAngry");
						}
						break;
					// Young and Adult map Discontent to Sad and any other non-happy feedback to
					// Angry.
					case DragonStatus.DragonPhase.Young:
						if (eatFeedback == DragonStatus.EatFeedback.Happy || eatFeedback == DragonStatus.EatFeedback.Joy) {
							playMaker.Fsm.SetState("EmotionActionJoy");
						} else if (eatFeedback == DragonStatus.EatFeedback.Discontent) {
							playMaker.Fsm.SetState("EmotionActionSad");
						} else {
							playMaker.Fsm.SetState("EmotionActionAngry");
						}
						break;
					case DragonStatus.DragonPhase.Adult:
						if (eatFeedback == DragonStatus.EatFeedback.Happy || eatFeedback == DragonStatus.EatFeedback.Joy) {
							playMaker.Fsm.SetState("EmotionActionJoy");
						} else if (eatFeedback == DragonStatus.EatFeedback.Discontent) {
							playMaker.Fsm.SetState("EmotionActionSad");
						} else {
							playMaker.Fsm.SetState("EmotionActionAngry");
						}
						break;
				}
			} else {
				// Without a PlayMaker component the event action coroutine is started directly,
				// and only Young and Adult have a mapping on this path.
				switch (phase) {
					case DragonStatus.DragonPhase.Young:
						if (eatFeedback == DragonStatus.EatFeedback.Happy || eatFeedback == DragonStatus.EatFeedback.Joy) {
							stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Joy);
						} else if (eatFeedback == DragonStatus.EatFeedback.Discontent) {
							stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Sad);
						} else {
							stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Angry);
						}
						break;
					case DragonStatus.DragonPhase.Adult:
						if (eatFeedback == DragonStatus.EatFeedback.Happy || eatFeedback == DragonStatus.EatFeedback.Joy) {
							stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Joy);
						} else if (eatFeedback == DragonStatus.EatFeedback.Discontent) {
							stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Sad);
						} else {
							stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Angry);
						}
						break;
				}

				if (stateCoroutine != null) {
					StartCoroutine(stateCoroutine);
				}
			}
		}

		//------------------------------
		// 噛みつき要求
		public void Bite(GameObject item) {
			// Only one item can be held; a second request is ignored until DropBiteItem runs.
			if (biteItem) {
				return;
			}
			isBite = true;
			biteItem = item;

			// Parents the item to the bone named by jawName, searched through all descendants, so
			// it follows the head animation.
			Transform jaw = Utility.FindDeepChild(this.transform, jawName);
			biteItem.transform.SetParent(jaw);

			Rigidbody rigidbody = biteItem.GetComponent<Rigidbody>();
			rigidbody.useGravity = false;
			// Gravity off and position and rotation frozen keep physics from pulling the item away
			// from the jaw. The item must have a Rigidbody.
			rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;

			Collider[] colliders = biteItem.GetComponents<Collider>();
			foreach(Collider collider in colliders) {
				// Every collider on the item is disabled so it cannot push the dragon or other
				// objects while held.
				collider.enabled = false;
			}
		}

		//------------------------------
		// 噛みつき要求解除
		public void DropBiteItem() {
			if (biteItem == null) {
				// Keeps the animator jaw layer, which reads isBite, closed when nothing is held.
				isBite = false; // 念のためのエラー対策
				return;
			}
			// Unparents to the scene root and restores gravity, constraints, colliders and
			// obstacles, the reverse of Bite and UpdateBiteItem.
			biteItem.transform.SetParent(null);

			Rigidbody rigidbody = biteItem.GetComponent<Rigidbody>();
			rigidbody.useGravity = true;
			rigidbody.constraints = RigidbodyConstraints.None;

			Collider[] colliders = biteItem.GetComponents<Collider>();
			foreach(Collider collider in colliders) {
				collider.enabled = true;
			}

			NavMeshObstacle[] obstacles = biteItem.GetComponentsInChildren<NavMeshObstacle>();
			foreach(NavMeshObstacle obstacle in obstacles) {
				obstacle.enabled = true;
			}

			// The grounding check is switched on again only when the item has one.
			FieldGimmickGroundingCheck grounding = biteItem.GetComponent<FieldGimmickGroundingCheck>();
			if (grounding) {
				grounding.IsEnable = true;
			}

			isBite = false;
			biteItem = null;
		}

		//------------------------------
		// 噛みつき場所まで移動
		private void UpdateBiteItem() {
			if (biteItem == null) {
				isBite = false; // 念のためのエラー対策
				return;
			}

			// Reapplied each frame, so the item stays at bitePositionOffset in jaw space with no
			// rotation whatever the animation does.
			biteItem.transform.localPosition = bitePositionOffset;
			biteItem.transform.localRotation = Quaternion.identity;

			// Obstacles are switched off every frame while held, so the item's carving does not
			// block the dragon's own path; DropBiteItem turns them on again.
			NavMeshObstacle[] obstacles = biteItem.GetComponentsInChildren<NavMeshObstacle>();
			foreach(NavMeshObstacle obstacle in obstacles) {
				obstacle.enabled = false;
			}
		}

		//------------------------------
		// 噛みつきアクションアニメーションイベント
		public void DragonBiteActionEvent(string type) {
			// Forwards the animation's bite moment to listeners on biteActionCallback.
			if (biteActionCallback != null) {
				biteActionCallback.Invoke();
			}
		}

		//----------------------------------------
		// 感情表現エフェクト再生
		public void PlayEmotionEffect(EmotionEffectType type) {
			// Spawns the effect for this type on the dragon; the cast indexes emotionEffects, so
			// Num must not be passed.
			emotionEffects[(int)type].InstantiateEffect(gameObject);
		}

		//----------------------------------------
		// ナビメッシュエージェント速度更新
		private void UpdateNavMeshAgentSpeed() {
			// Worked example: with runDistanceRate Short (0.2) the dragon runs at speed 1.0 only
			// when more than 0.8 from its goal. With Long it runs when more than 4.0 away.
			float runDistance = 4.0f * runDistanceRate;
			if (SingletonMonoBehaviour<DragonStatus>.Instance.IsTired) {
				// Tiredness takes precedence: speed is 0.2 with the default tiredRate, whatever
				// the distance.
				navMeshAgent.speed = 1.0f * tiredRate;
			} else if (state != State.FoolAround && navMeshAgent.remainingDistance > runDistance) {
				navMeshAgent.speed = 1.0f;
			} else {
				navMeshAgent.speed = 1.0f * walkRate;
			}

			// Off-mesh links always use full speed, overriding the tired and walk values.
			if (navMeshAgent.isOnOffMeshLink) {
				navMeshAgent.speed = 1.0f;
			}

			// Velocity is zeroed each frame; FixedUpdate moves the dragon through
			// dragonCharacterMovement.Move using desiredVelocity.
			navMeshAgent.velocity = Vector3.zero;
		}

		//------------------------------
		// playMakerで開始された時に起動する
		private void StartPlayMakerState(string name) {
			// Maps each PlayMaker state name to its coroutine. An unknown name starts nothing, so
			// a new FSM state needs a case here.
			switch (name) {
				case "FollowPlayer": stateCoroutine = FollowPlayer(isPlayerCall); break;
				case "ShortBreak": stateCoroutine = ShortBreak(); break;
				case "Call": stateCoroutine = Call(); break;
				case "Rest": stateCoroutine = Rest(); break;
				case "FoolAround": stateCoroutine = FoolAround(); break;
				case "CheckMoveInterestedObject": stateCoroutine = CheckMoveInterestedObject(); break;
				case "MoveInterestedObject": stateCoroutine = MoveInterestedObject(); break;
				case "SniffInterestedObject": stateCoroutine = SniffInterestedObject(); break;
				case "FieldObjectAttack": stateCoroutine = FieldObjectAttack(); break;
				case "FieldObjectSearch": stateCoroutine = FieldObjectSearch(); break;
				case "FieldObjectBite": stateCoroutine = FieldObjectBite(); break;
				case "FindDragonAutoAction": stateCoroutine = FindDragonAutoAction(); break;
				// The attack-only and search-only variants run the same coroutine and differ only
				// in the flag set before it starts; StopState clears the flags.
				case "FindDragonAutoAttackAction": isFindAutoActionAttackOnly = true; stateCoroutine = FindDragonAutoAction(); break;
				case "FindDragonAutoSearchAction": isFindAutoActionSearchOnly = true; stateCoroutine = FindDragonAutoAction(); break;
				case "FindDragonBiteAction": stateCoroutine = FindDragonBiteAction(); break;
				case "GotoBed": stateCoroutine = GotoBed(); break;
				case "Sleep": stateCoroutine = Sleep(); break;
				case "TiredAction": stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Tired); break;
				case "DoubtAction": stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Doubt); break;
				case "StruggleAction": stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Struggle); break;
				case "EmotionActionJoy": stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Joy); break;
				case "EmotionActionAngry": stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Angry); break;
				case "EmotionActionSad": stateCoroutine = EventAction(DragonCharacterMovement.EventActionType.Sad); break;
			}

			// The coroutine is created first and started here. Its isRunning check makes it end at
			// once if another state coroutine is still marked running.
			if (stateCoroutine != null) {
				StartCoroutine(stateCoroutine);
			}
		}

		//------------------------------
		// playMakerのstateが解除された時に起動する
		private void StopPlayMakerState(string name) {
			// Any FSM state change, including to a state with no coroutine, stops the current one
			// and clears its flags.
			StopState();
		}

		//------------------------------
		// アニメーションのレイヤー重みを更新
		public void UpdateAnimatorLayerWeight() {
			// Young and Adult dragons outside the field have their layers left untouched, matching
			// Update's DragonHead branch.
			if (SceneSequencer.IsInField() == false && IsOverYoung()) {
				return;
			}

			// スタミナによる疲労レイヤー制御
			bool stamina = SingletonMonoBehaviour<DragonStatus>.Instance.GetStamina() < SingletonMonoBehaviour<DragonStatus>.Instance.GetFlyNeedStamina();

			// The tired layer rises when the dragon is tired, or when it is airborne with too
			// little stamina to fly.
			if (SingletonMonoBehaviour<DragonStatus>.Instance.IsTired || (dragonCharacterMovement.IsGrounded == false && stamina != false)) {
				// Eases 10% of the gap toward 0.8 per call and caps at 0.79. From 0: 0.08, 0.152,
				// 0.217 and so on.
				currentTiredBlendWeight = Mathf.Lerp(currentTiredBlendWeight, tiredBlendWeight, tiredBlendSpeed);
				currentTiredBlendWeight = Mathf.Min(currentTiredBlendWeight, tiredBlendWeight - tiredBlendClampGap);
			} else {
				// Eases toward 0 but never below 0.01, so the weight always stays between 0.01 and
				// 0.79.
				currentTiredBlendWeight = Mathf.Lerp(currentTiredBlendWeight, 0.0f, tiredBlendSpeed);
				currentTiredBlendWeight = Mathf.Max(currentTiredBlendWeight, tiredBlendClampGap);
			}
			// Each growth phase has its own animator layer names. The jaw layer is fully on while
			// an item is held.
			switch (phase) {
				case DragonStatus.DragonPhase.Baby:
					dragonCharacterMovement.SetAnimatorLayerWeight("Dragon01Jaw", isBite ? 1.0f : 0.0f);
					dragonCharacterMovement.SetAnimatorLayerWeight("Dragon01Tired", currentTiredBlendWeight);
					break;
				case DragonStatus.DragonPhase.Boy:
					dragonCharacterMovement.SetAnimatorLayerWeight("Dragon02Jaw", isBite ? 1.0f : 0.0f);
					dragonCharacterMovement.SetAnimatorLayerWeight("Dragon02Tired", currentTiredBlendWeight);
					break;
				case DragonStatus.DragonPhase.Young:
					dragonCharacterMovement.SetAnimatorLayerWeight("Dragon03Jaw", isBite ? 1.0f : 0.0f);
					dragonCharacterMovement.SetAnimatorLayerWeight("Dragon03Tired", currentTiredBlendWeight);
					break;
				case DragonStatus.DragonPhase.Adult:
					dragonCharacterMovement.SetAnimatorLayerWeight("Dragon04Jaw", isBite ? 1.0f : 0.0f);
					dragonCharacterMovement.SetAnimatorLayerWeight("Dragon04Tired", currentTiredBlendWeight);
					break;
			}
		}

		//------------------------------
		// 現在描画中
		private void OnWillRenderObject() {
			isRendering = true;
		}

		//------------------------------
		// アップデート
		void Update() {
			// Layer weights and the held item update before the control gate, so they keep working
			// while control is off.
			UpdateAnimatorLayerWeight();

			UpdateBiteItem();
			
			if (isEnableControll == false) {
				return;
			}

			// Young and Adult dragons outside the field are placed by game hour instead of the
			// FSM. The cancel flag is cleared after the first placement.
			if (SceneSequencer.IsInField() == false && IsOverYoung()) {
				DragonHeadUpdate();
				isDragonHeadSleepAnimCancel = false;
				return;
			}

			// Speed is only adjusted once a target exists.
			if (target) {
				UpdateNavMeshAgentSpeed();
			}

			// This local shadows the State field; the warp check below uses this.state to reach
			// the field.
			string state = playMaker.Fsm.ActiveStateName;
			// A change of name stops the old coroutine and starts the new one; ResetState clears
			// the stored name to force a restart.
			if (oldPlayMakerStateName != state) {
				this.StopPlayMakerState(oldPlayMakerStateName);
				this.StartPlayMakerState(state);
			}
			oldPlayMakerStateName = state;
			
			// playMakerの変数を更新
			playMaker.FsmVariables.GetFsmEnum("emotion").Value = SingletonMonoBehaviour<DragonStatus>.Instance.Emotion;
			playMaker.FsmVariables.GetFsmInt("phase").Value = (int)phase;
			playMaker.FsmVariables.GetFsmBool("isTired").Value = SingletonMonoBehaviour<DragonStatus>.Instance.IsTired;
			playMaker.FsmVariables.GetFsmBool("isInCafe").Value = !SceneSequencer.IsInField();
			playMaker.FsmVariables.GetFsmBool("isBedTime").Value = IsBedTime();

			//---------------------------------
			// 画面外でプレイヤーから離れたらプレイヤーのすぐ近くにワープする。
			if (isRendering == false) {
				if (SceneSequencer.IsInField()) { 
					if (isEnableControll) {
						if (this.state == State.FollowPlayer) {
							if (Vector3.Distance(target.position, transform.position) >= warpDistance) {
								Vector3 samplePosition = target.position;
								// The sample point is warpPointDistance (3) units back along the
								// camera's forward from the player, so it lies between the player
								// and the camera.
								samplePosition -= Camera.main.transform.forward * warpPointDistance;

								int areaMask = 1 << NavMesh.GetAreaFromName("Walkable");
								NavMeshHit nmHit;
								// Looks for a Walkable NavMesh point within 3 units of that spot;
								// without one the warp is skipped.
								if (NavMesh.SamplePosition(samplePosition, out nmHit, 3.0f, areaMask)) {
									Vector3 offset = (nmHit.position + new Vector3(0.0f, 0.01f, 0.0f)) - target.position;
									Ray ray = new Ray(target.position, offset);
									int layerMask = 1 << LayerMask.NameToLayer("Ground");
									// The ray runs from the player to the found point raised by
									// 0.01. Any Ground hit between them skips the warp, so the
									// dragon is not placed beyond a wall or a slope.
									if (!Physics.Raycast(ray, offset.magnitude, layerMask)) {
										navMeshAgent.Warp(nmHit.position);
									}
								}
							}
						}
					}
				}
			}
			// Cleared here and set again by OnWillRenderObject if the dragon is drawn before the
			// next Update.
			isRendering = false;
		}

		//------------------------------
		// 物理演算
		void FixedUpdate() {
			// Outside the field, Young and Adult dragons get no movement. Younger ones finish
			// off-mesh links at once instead of traversing them.
			if (!SceneSequencer.IsInField()) {
				if (IsOverYoung()) {
					return;
				}

				// オフメッシュリンク上にいたら完了させる
				if (navMeshAgent.isOnOffMeshLink) {
					navMeshAgent.CompleteOffMeshLink();
				}
			}

			// Moves only while the agent is farther than its stopping distance; inside it the
			// dragon is fed zero movement.
			Vector3 moveDir = navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance ? navMeshAgent.desiredVelocity : Vector3.zero;

			if (isEnableControll == false) {
				moveDir = Vector3.zero;
			} else if(!dragonCharacterMovement.IsEnableMove()) {
				moveDir = Vector3.zero;
			} else if (state == State.ShortBreak || state == State.Rest) {
				moveDir = Vector3.zero;
			}

			dragonCharacterMovement.Move(moveDir);

			// Called every physics step with the agent, including steps where movement was zeroed
			// above.
			dragonCharacterMovement.NavMeshJump(navMeshAgent);
		}

		//------------------------------
		// DragonHead制御
		void DragonHeadUpdate() {
			// Sleep is only applied when the dragon is not already marked asleep or a placement
			// was requested, so the bed warp happens once per bedtime, not every frame.
			if (SceneSequencer.IsInField() == false && IsBedTime()) {
				// 就寝
				if (SingletonMonoBehaviour<DragonStatus>.Instance.IsSleep == false || isRequestDragonHeadMove) {
					SetState(State.Sleep);
					navMeshAgent.Warp(bedPosition);
					// True only for the first call after Start or a scene load, so the sleep loop
					// starts with animation cancel on those occasions.
					bool animCancel = isDragonHeadSleepAnimCancel;
					dragonCharacterMovement.LoopActionStart(DragonCharacterMovement.EventActionType.Sleep, true, false, null, animCancel);
					SingletonMonoBehaviour<DragonStatus>.Instance.IsSleep = true;
				}
			} else if (SingletonMonoBehaviour<DragonStatus>.Instance.IsSleep || isRequestDragonHeadMove) {
				// 起床
				SetState(State.None);
				navMeshAgent.Warp(startPosition);
				bool animCancel = isDragonHeadSleepAnimCancel;
				dragonCharacterMovement.LoopActionStop(animCancel);
				SingletonMonoBehaviour<DragonStatus>.Instance.IsSleep = false;
			}
			// Cleared every call, so the enable request is used up by the first DragonHeadUpdate.
			isRequestDragonHeadMove = false;
		}

		//------------------------------
		// 攻撃アクションアニメーションイベント
		public void DragonAttackEvent(string type) {
			// Forwards the animation's attack moment to listeners on attackActionCallback.
			if( attackActionCallback != null ) {
				attackActionCallback.Invoke();
			}
		}

		//------------------------------
		// 内部ステートを変更
		private void SetState(State next) {
			state = next;
			// Every state change resets the run threshold to Long. FollowPlayer,
			// FieldObjectAttack, Search, Bite and GotoBed lower it only after calling this.
			runDistanceRate = runDistanceRateLong;
		}

		//------------------------------
		// 興味ある対象点検索
		private Transform GetInterestedObject(float findDistance) {
			if (dragonInterestPointManager == null) {
				return null;
			}
			// Searches around the player's position, not the dragon's, within findDistance, and
			// passes the current interestedObject to the manager.
			return dragonInterestPointManager.GetNearestPoint(target.transform.position, findDistance, interestedObject);
		}

		//------------------------------
		// うろうろ位置を生成
		private void GenerateFoolAroundGradients( int controlPointNum, float seed, float scale = 0.1f ) {
			// Fills the array with Perlin noise samples along x. Example: scale 0.1 and seed 3.25
			// give sample positions 3.25, 3.35 and so on. Repeat keeps each position in [0, 10).
			foolAroundGradients = new float[controlPointNum];
			for (int i = 0; i < foolAroundGradients.Length; i++) {
				foolAroundGradients[i] = Mathf.PerlinNoise(( Mathf.Repeat((i * scale) + seed, 10.0f)), 0.0f);
			}
		}

		// うろうろ位置を取得
		private Vector3 GetFoolAroundLinePosXZ(float t, float rangeX, float rangeZ) {
			// t must be in [0, 1]; with 100 points, t 0.5 gives index 49.
			int index = (int)((foolAroundGradients.Length - 1) * t);
			// With rangeX 0.1 and rangeZ 5, index 49 gives x = 49 * 0.1 - 0.05 = 4.85, and z =
			// noise * 5 - 2.5, about -2.5 to 2.5 around the line.
			return new Vector3(index * rangeX - rangeX * 0.5f, 0.0f, foolAroundGradients[index] * rangeZ - rangeZ * 0.5f);
		}

		// うろうろ位置をデバッグ線描画
		private void DrawFoolAroundLine(Quaternion angle, Vector3 offset, float rangeX, float rangeZ) {
			// Draws segments between consecutive points in the editor only; the dragon's path does
			// not depend on it.
			for (int i = 0; i < foolAroundGradients.Length - 1; i++) {
				Vector3 posA = GetFoolAroundLinePosXZ((float)i / foolAroundGradients.Length, rangeX, rangeZ);
				Vector3 posB = GetFoolAroundLinePosXZ((float)(i + 1) / foolAroundGradients.Length, rangeX, rangeZ);
				posA = angle * posA;
				posB = angle * posB;
				Debug.DrawLine((posA + Vector3.up) + offset, (posB + Vector3.up) + offset, Color.red);
			}
		}

		//------------------------------
		// 短い休憩ステート
		private IEnumerator ShortBreak() {
			// Every state coroutine starts with this check, so one that is created while another
			// is running ends at once.
			if( isRunning ) {
				yield break;
			}
			isRunning = true;

			SetState(State.ShortBreak);

			// Holds for 10 seconds; FixedUpdate keeps the dragon still while the state is
			// ShortBreak.
			yield return new WaitForSeconds(shortBreakWaitTime);

			playMaker.Fsm.Event("ShortBreakFinished");
			isRunning = false;
		}

		//------------------------------
		// プレイヤーに呼ばれた状態
		private IEnumerator Call() {
			if( isRunning ) {
				yield break;
			}
			isRunning = true;

			SetState(State.Call);

			// Plays the call loop facing the target for 2 seconds, then stops it before notifying
			// the FSM.
			dragonCharacterMovement.LoopActionStart(DragonCharacterMovement.EventActionType.Call, true, true, target, false);
			yield return new WaitForSeconds(callWaitTime);
			dragonCharacterMovement.LoopActionStop(false);

			playMaker.Fsm.Event("CallFinished");
			isRunning = false;
		}

		//------------------------------
		// 安眠状態
		private IEnumerator Rest() {
			if( isRunning ) {
				yield break;
			}
			isRunning = true;

			SetState(State.Rest);

			// 感情表現エフェクト再生(寝てるエフェクト)
			dragonCharacterMovement.LoopActionStart(DragonCharacterMovement.EventActionType.Sleep, true, false, null, false);
			emotionEffects[(int)EmotionEffectType.Sleep].InstantiateEffect(gameObject);

			navMeshAgent.avoidancePriority = sleepNavMeshPriority;

			WaitForSeconds wait = new WaitForSeconds(restWakeupCheckInterval);
			float wakeupTime = restWakeupCheckMaxTime;
			// Checks once per second for up to 30 seconds. Example: the player walks 8 units away
			// after 5 checks, which is more than 7, so the rest ends early.
			while( wakeupTime > 0.0f ) {
				float distance = Vector3.Distance(transform.position, target.transform.position);
				if (distance > restWakeupDistance) {
					break;
				}
				wakeupTime -= restWakeupCheckInterval;
				
				yield return wait;
			}
			
			dragonCharacterMovement.LoopActionStop(false);

			playMaker.Fsm.Event("RestFinished");
			// Restores the normal avoidance priority after notifying the FSM.
			navMeshAgent.avoidancePriority = originNavMeshPriority;
			isRunning = false;
		}

		//------------------------------
		// プレイヤーを追いかけている状態
		private IEnumerator FollowPlayer(bool isCall) {
			if (isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.FollowPlayer);

			// プレイヤーに向かう
			runDistanceRate = runDistanceRateShort;

			// By default 0.5 times moveDestinationRate. Young and Adult use a flat 3.0 unless they
			// were called, so called dragons come closer.
			float followDistance = followPlayerDistance * moveDestinationRate;
			if (!isCall) {
				if (phase == DragonStatus.DragonPhase.Young || phase == DragonStatus.DragonPhase.Adult) {
					followDistance = overYoungFollowPlayerDistance;
				}
			}

			Vector3 toTarget = target.position - transform.position;
			// Re-aims at the player whenever no path is pending and ends when the horizontal gap
			// is under followDistance + 1, for example 1.5 at the default distance or 4.0 for an
			// uncalled Young dragon.
			do {
				if (!navMeshAgent.pathPending) {
					navMeshAgent.SetDestination(target.position);
					navMeshAgent.stoppingDistance = followDistance;
				}
				yield return null;
				toTarget = target.position - transform.position;
				toTarget.y = 0.0f;
			} while (navMeshAgent.pathPending || toTarget.magnitude >= followDistance + 1.0f);

			// Listeners are told once the dragon has arrived, before the braking phase.
			if( followPlayerCallback != null ) {
				followPlayerCallback.Invoke();
			}

			// Braking aims the agent at the dragon's own position for up to 1.5 seconds, or until
			// within 0.5 of the player, to stop it on the spot.
			float brakingTime = 1.5f;
			while (brakingTime > 0.0f && Vector3.Distance(target.position, transform.position) >= followPlayerDistance) {
				if (!navMeshAgent.pathPending) {
					navMeshAgent.SetDestination(transform.position);
					navMeshAgent.stoppingDistance = followDistance;
				}
				brakingTime -= Time.deltaTime;
				yield return null;
			}

			// Any held item is dropped on arrival, so a bitten object ends up next to the player.
			DropBiteItem();

			playMaker.Fsm.Event("FollowPlayerFinished");
			isRunning = false;
			// Cleared here so the next follow, started by the FSM rather than a call, uses the
			// phase distance again.
			isPlayerCall = false;
		}

		//------------------------------
		// 時々うろつく
		private IEnumerator FoolAround() {
			if (isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.FoolAround);

			// うろうろしている時ののうろうろ線を作成
			GenerateFoolAroundGradients(100, Time.time);

			Quaternion angle;
			// The line starts from the direction away from the player, turned about 90 degrees
			// plus a 30 to 40 degree offset whose side is random.
			angle = Quaternion.LookRotation(transform.position - target.position);
			// Random.Range with ints excludes 100, so this picks -1 for 101 of its 200 values and
			// 1 for the other 99.
			int upDown = Random.Range(-100, 100) <= 0 ? -1 : 1;
			float gapAngle = upDown * Random.Range(foolAroundStartGapMin, foolAroundStartGapMax);
			Quaternion randomAngle = Quaternion.AngleAxis(-90.0f + gapAngle, Vector3.up);
			angle *= randomAngle;

			// うろうろし行動の実施時間
			Vector3 basePosition = transform.position;
			float rotGap = upDown * (Random.Range(foolAroundGapMin, foolAroundGapMax));
			float t = foolAroundMaxTime;
			// Runs for up to 12 seconds. Each frame without a pending path advances along the line
			// by the elapsed fraction and turns the line slightly.
			while (t > 0.0f) {
				t -= Time.deltaTime;

				if(!navMeshAgent.pathPending) {
					// うろうろしている線を少しずつ回転
					Quaternion q = Quaternion.AngleAxis(rotGap, Vector3.up);
					angle = angle * q;

					// Elapsed fraction of the run, for example 0.25 after 3 of 12 seconds, clamped
					// so it can index the line.
					float rate = Mathf.Clamp01((foolAroundMaxTime - t) / foolAroundMaxTime);
					Vector3 pos = GetFoolAroundLinePosXZ(rate, foolAroundGradientRangeX, foolAroundGradientRangeZ * moveDestinationRate);
					pos = angle * pos;

					// ナビメッシュ上に位置が見つからなければ終了
					int layerMask = 1 << NavMesh.GetAreaFromName("Walkable");
					NavMeshHit hit;
					Vector3 targetPosition = basePosition + pos;
					// The goal must be within 0.5 of a Walkable NavMesh point; otherwise the
					// fool-around ends early and still reports completion.
					if (NavMesh.SamplePosition(targetPosition, out hit, 0.5f, layerMask)) {
						targetPosition = hit.position;
					} else {
						break;
					}

					navMeshAgent.SetDestination(targetPosition);

					// Debug
					DrawFoolAroundLine(angle, basePosition, foolAroundGradientRangeX, foolAroundGradientRangeZ * moveDestinationRate);
				}
				yield return null;
			}

			playMaker.Fsm.Event("FoolAroundFinished");
			isRunning = false;
		}

		//------------------------------
		// 気になるオブジェクトに移動出来そうかどうかチェック
		private IEnumerator CheckMoveInterestedObject() {
			if( isRunning ) {
				yield break;
			}
			isRunning = true;

			SetState(State.CheckMoveInterestedObject);

			// This local shadows the player target field, so the search uses the player position
			// through GetInterestedObject.
			Transform target = GetInterestedObject(interestedObjectFindDistance);
			if (target != null) {
				interestedObject = target;
				// There is no yield on this path, so the FSM event is sent during the
				// StartCoroutine call in the same Update.
				playMaker.Fsm.Event("FindMoveInterestedObject");
			} else {
				playMaker.Fsm.Event("NotFindMoveInterestedObject");
			}

			isRunning = false;
		}

		//------------------------------
		// 気になるオブジェクトに移動する
		private IEnumerator MoveInterestedObject() {
			if( isRunning ) {
				yield break;
			}
			isRunning = true;

			SetState(State.MoveInterestedObject);

			// Stops at 0.5 times moveDestinationRate and treats anything under that plus 0.5, 1.0
			// by default, as arrived.
			float moveDistance = moveInterestedObjectDistance * moveDestinationRate;

			// 気になるオブジェクトの所までのエフェクト処理(！のエフェクト)
			emotionEffects[(int)EmotionEffectType.Notice].InstantiateEffect(gameObject);

			navMeshAgent.SetDestination(interestedObject.position);
			do {
				navMeshAgent.stoppingDistance = moveDistance;
				yield return null;
			} while (navMeshAgent.pathPending || navMeshAgent.remainingDistance >= moveDistance + 0.5f);

			playMaker.Fsm.Event("MoveInterestedObjectFinished");
			isRunning = false;
		}

		//------------------------------
		// 気になるオブジェクトに近づいて匂いをかぐ
		private IEnumerator SniffInterestedObject() {
			if (isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.SniffInterestedObject);

			float interval = 0.2f;
			// At a rate of 1: 5 seconds, radius 1 and stopping distance 0.5. Everything scales
			// with moveDestinationRate.
			float maxTime = 10.0f * moveDestinationRate * 0.5f;
			float radius = 1.0f * moveDestinationRate;
			float stoppingDistance = 0.5f * moveDestinationRate;
			navMeshAgent.stoppingDistance = stoppingDistance;
			// 回る方向
			Vector3 rotateDir = transform.position - interestedObject.position;
			rotateDir.Normalize();
			rotateDir *= radius;

			// Rotate
			Quaternion angle = Quaternion.AngleAxis(360.0f / (maxTime / interval), Vector3.up);
			WaitForSeconds wait = new WaitForSeconds(interval);

			float rotateTime = maxTime;
			while (rotateTime > 0) {
				if (!navMeshAgent.pathPending) {
					rotateDir = angle * rotateDir;
					navMeshAgent.SetDestination(interestedObject.position + rotateDir);
				}
				rotateTime -= interval;
				yield return wait;
			}

			playMaker.Fsm.Event("SniffInterestedObjectFinished");
			isRunning = false;
		}

		//------------------------------
		// フィールド上のアイテムに攻撃しに行く
		private IEnumerator FieldObjectAttack() {
			if(isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.FieldObjectAttack);

			if (actionTarget) {
				runDistanceRate = runDistanceRateMiddle;
				// Example: area size 1 at a rate of 1 gives a stop at 1.1, and the approach ends
				// under 1.3 remaining.
				float moveDistance = 0.1f + (actionTargetMoveAreaSize * moveDestinationRate);

				// アクションターゲットに向かう
				navMeshAgent.stoppingDistance = moveDistance;
				navMeshAgent.SetDestination(actionTarget.position + actionTargetMoveOffset);
				yield return null;
				// Gives a moving target 5 seconds of chasing; a still target is approached with no
				// time limit.
				float t = followGiveUpTime;
				while (navMeshAgent.pathPending || navMeshAgent.remainingDistance >= moveDistance + 0.2f) {
					// The approach ends if the target object is destroyed or cleared while the
					// dragon is on its way.
					if (actionTarget == null) {
						break;
					}
					navMeshAgent.stoppingDistance = moveDistance;
					// Only moving targets are re-aimed each frame and counted against the give-up
					// timer.
					if (isFollowMovingTarget) {
						t -= Time.deltaTime;
						navMeshAgent.SetDestination(actionTarget.position + actionTargetMoveOffset);
						if (t < 0.0f) {
							break;
						}
					}
					yield return null;
				}

				// アクション種類に応じてアニメーションを実施
				switch (attackType) {
					case AttackType.Tackle:
						dragonCharacterMovement.OneShotActionStart(DragonCharacterMovement.EventActionType.Tackle, true, true, actionTarget);
						break;
					default:
						dragonCharacterMovement.OneShotActionStart(DragonCharacterMovement.EventActionType.Shake, true, true, actionTarget);
						break;
				}

				// アニメーション終了待機
				while (dragonCharacterMovement.IsRunningEventAnimation) {
					yield return null;
				}
				actionTarget = null;
			}

			playMaker.Fsm.Event("FieldObjectAttackFinished");
			isRunning = false;
		}

		//------------------------------
		// フィールド上のアイテムの匂いをかぎにいく
		private IEnumerator FieldObjectSearch() {
			if (isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.FieldObjectSearch);

			if (actionTarget) {

				runDistanceRate = runDistanceRateShort;
				float moveDistance = 0.1f + (actionTargetMoveAreaSize * moveDestinationRate);

				// アクションターゲットに向かう
				navMeshAgent.SetDestination(actionTarget.position + actionTargetMoveOffset);
				do {
					navMeshAgent.stoppingDistance = moveDistance;
					yield return null;
				} while (navMeshAgent.pathPending || navMeshAgent.remainingDistance >= moveDistance + 0.2f);

				// The heading before the creep is saved so that Baby dragons can be turned to face
				// the opposite way afterwards.
				Vector3 forward = transform.forward;

				// 匂いをかぐアニメーションを再生して待機
				dragonCharacterMovement.OneShotActionStart(DragonCharacterMovement.EventActionType.Creep, true, true, actionTarget);
				// Foot IK and control are switched off during the creep animation and turned back
				// on here; StopState does the same if the coroutine is interrupted.
				dragonCharacterMovement.RequestEventAnimationEndForce();
				dragonCharacterMovement.IsEnableFootIK = false;
				isEnableControll = false;
				while (dragonCharacterMovement.IsRunningEventAnimation) {
					yield return null;
				}
				dragonCharacterMovement.IsEnableFootIK = true;
				isEnableControll = true;

				if (phase == DragonStatus.DragonPhase.Baby) {
					transform.rotation = Quaternion.LookRotation(-forward);
				}

				actionTarget = null;
			}

			playMaker.Fsm.Event("FieldObjectSearchFinished");
			isRunning = false;
		}

		//------------------------------
		// 自動パラメータアクション判定のためにドラゴンを探す
		private IEnumerator FindDragonAutoAction() {
			if (isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.FindDragonAutoAction);

			// Waits one frame so that other code can act while the state and its attack-only or
			// search-only flags are set, then reports completion.
			yield return null;

			playMaker.Fsm.Event("FindDragonAutoActionFinished");
			isRunning = false;
		}

		//------------------------------
		// 自動噛みつきアクション判定のためにドラゴンを探す
		private IEnumerator FindDragonBiteAction() {
			if (isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.FindDragonBiteAction);

			// Same one-frame pattern as FindDragonAutoAction, for the bite search.
			yield return null;

			playMaker.Fsm.Event("FindDragonBiteActionFinished");
			isRunning = false;
		}

		//------------------------------
		// 噛みつき攻撃アニメーション再生
		private IEnumerator FieldObjectBite() {
			if (isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.FieldObjectBite);

			if (actionTarget) {
				runDistanceRate = runDistanceRateMiddle;
				float moveDistance = 0.1f + (actionTargetMoveAreaSize * moveDestinationRate);

				// アクションターゲットに向かう
				navMeshAgent.SetDestination(actionTarget.position + actionTargetMoveOffset);
				do {
					navMeshAgent.stoppingDistance = moveDistance;
					yield return null;
				} while (navMeshAgent.pathPending || navMeshAgent.remainingDistance >= moveDistance + 0.2f);

				// 向かっているうちに取られた場合を考慮
				if (actionTarget == null) {
					playMaker.Fsm.Event("FieldObjectBiteFinished");
					yield break;
				}

				// The held item stays in the jaw after this state; FollowPlayer drops it on
				// reaching the player.
				Bite(actionTarget.gameObject);

				actionTarget = null;
			}

			playMaker.Fsm.Event("FieldObjectBiteFinished");
			isRunning = false;
		}

		//------------------------------
		// イベントアクション
		private IEnumerator EventAction(DragonCharacterMovement.EventActionType type) {
			if( isRunning ) {
				yield break;
			}
			isRunning = true;

			SetState(State.EventAction);

			currentEventActionType = type;

			// Event actions face the player: actionTarget is set to target and cleared when the
			// action ends.
			actionTarget = target;

			bool isLookAt = true;
			// Young and Adult dragons outside the field do not turn toward the player during these
			// actions.
			if (SceneSequencer.IsInField() == false && IsOverYoung()) {
				isLookAt = false;
			}

			switch (currentEventActionType) {
				case DragonCharacterMovement.EventActionType.Tired:
					// Tired plays a looping action for 4 seconds; every other type plays a
					// one-shot and waits for its animation to end.
					dragonCharacterMovement.LoopActionStart(type, true, isLookAt, actionTarget, false);
					yield return new WaitForSeconds(tiredActionWaitTime);
					dragonCharacterMovement.LoopActionStop(false);
					break;
				default:
					dragonCharacterMovement.OneShotActionStart(type, true, isLookAt, actionTarget);
					// 感情表現エフェクト再生
					if (currentEventActionType == DragonCharacterMovement.EventActionType.Joy) {
						emotionEffects[(int)EmotionEffectType.Joy].InstantiateEffect(gameObject);
					} else if (currentEventActionType == DragonCharacterMovement.EventActionType.Angry) {
						emotionEffects[(int)EmotionEffectType.Angry].InstantiateEffect(gameObject);

					} else if (currentEventActionType == DragonCharacterMovement.EventActionType.Sad) {
						emotionEffects[(int)EmotionEffectType.Sad].InstantiateEffect(gameObject);
					}
					while (dragonCharacterMovement.IsRunningEventAnimation) {
						yield return null;
					}
					break;
			}

			// When RequestEmotion starts this without PlayMaker, no FSM event is sent.
			if (playMaker) {
				switch( currentEventActionType ) {
					case DragonCharacterMovement.EventActionType.Tired:
						playMaker.Fsm.Event("TiredActionFinished");
						break;
					case DragonCharacterMovement.EventActionType.Doubt:
						playMaker.Fsm.Event("DoubtActionFinished");
						break;
					case DragonCharacterMovement.EventActionType.Struggle:
						playMaker.Fsm.Event("StruggleActionFinished");
						break;
					case DragonCharacterMovement.EventActionType.Joy:
						playMaker.Fsm.Event("EmotionActionJoyFinished");
						break;
					case DragonCharacterMovement.EventActionType.Angry:
						playMaker.Fsm.Event("EmotionActionAngryFinished");
						break;
					case DragonCharacterMovement.EventActionType.Sad:
						playMaker.Fsm.Event("EmotionActionSadFinished");
						break;
				}
			}

			actionTarget = null;
			currentEventActionType = DragonCharacterMovement.EventActionType.None;
			isRunning = false;
		}

		//------------------------------
		// ベッドに移動
		private IEnumerator GotoBed() {
			if (isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.GotoBed);

			runDistanceRate = runDistanceRateShort;
			// Stops within 0.1 and waits until the transform itself is under 0.1 from bedPosition
			// in full 3D distance, so the bed point should lie on the NavMesh surface.
			float distance = 0.1f;
			navMeshAgent.SetDestination(bedPosition);
			do {
				navMeshAgent.stoppingDistance = distance;
				yield return null;
			} while (navMeshAgent.pathPending || Vector3.Distance(bedPosition, transform.position) >= distance);

			playMaker.Fsm.Event("IsInBed");
			isRunning = false;
		}

		//------------------------------
		// 睡眠
		private IEnumerator Sleep() {
			if (isRunning) {
				yield break;
			}
			isRunning = true;

			SetState(State.Sleep);

			// Marks the dragon asleep, raises its avoidance importance and starts the sleep loop
			// with its effect until bed hours end.
			SingletonMonoBehaviour<DragonStatus>.Instance.IsSleep = true;
			navMeshAgent.avoidancePriority = sleepNavMeshPriority;
			dragonCharacterMovement.LoopActionStart(DragonCharacterMovement.EventActionType.Sleep, true, false, null, false);
			emotionEffects[(int)EmotionEffectType.Sleep].InstantiateEffect(gameObject);

			// Checked every frame; with the defaults the dragon wakes when the game hour reaches
			// 7.
			while (IsBedTime()) {
				yield return null;
			}
			dragonCharacterMovement.LoopActionStop(false);

			playMaker.Fsm.Event("IsGetup");
			navMeshAgent.avoidancePriority = originNavMeshPriority;
			// Clearing the sleep flag lets DragonHeadUpdate and other readers see the dragon as
			// awake.
			SingletonMonoBehaviour<DragonStatus>.Instance.IsSleep = false;
			isRunning = false;
		}

		//------------------------------
		// 就寝時間判定
		private bool IsBedTime() {
			int hour = SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Hours;
			// The range wraps past midnight. With 21 and 7, hours 21 to 23 and 0 to 6 are bed
			// time: 22 and 3 give true, 7 and 20 give false.
			return (hour < getupTimeHours || hour >= bedTimeHours);
		}

		//------------------------------
		// フェーズ判定
		private bool IsOverYoung() {
			// Young and Adult count as grown; outside the field they use the bed and start-point
			// placement instead of the FSM.
			return (phase == DragonStatus.DragonPhase.Young || phase == DragonStatus.DragonPhase.Adult);
		}
	}
}
