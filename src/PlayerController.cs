/*
 * Reads player input and passes a camera-relative move vector plus jump and glide flags to
 * CharacterMovement in the physics step. Update gathers jump and descend input, using the
 * flap-wings button when a DragonAIController is present. FixedUpdate builds the move vector,
 * scales it for walking, serving or tiredness, then clears the jump flag. Static events subscribed
 * in Awake turn control off around scene loads and conversations and back on after fade-in or
 * conversation end. An outside force can drive the character while control is off.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System;
using System.Text;

namespace BRIMELIN
{
	// プレイヤーキャラの操作
    public class PlayerController : MonoBehaviour {
        // 入力
        private Vector2 inputMove = Vector2.zero;
        /// <summary>
        /// Set in Update and cleared in FixedUpdate after being passed to Move, so a press is kept
        /// until the next physics step.
        /// </summary>
        private bool inputJump = false;
        private bool inputFall = false;
		// プレイヤーのモデル関連
		[SerializeField]
		private GameObject[] modelPrefabs;
		private bool isServe = false;
		private static PlayerController activeInstance;
        private FieldActionManager fieldActionManager;
        private CharacterMovement characterMovement;
		private PlayerCharacterMovement playerCharacterMovement;
        private DragonAIController myDragonAI;
        // キャラ設定
        [SerializeField, Range(0, 1)]
		private float walkRate = 0.5f;
		// 滑空
		[SerializeField]
		private float fallDuration = 0.7f;
        /// <summary>
        /// Glide timer in seconds; a Descend press refills it to fallDuration so gliding continues
        /// for that long after release.
        /// </summary>
        private float currentFallDuration = 0f;
        private bool isRunningAddForce = false;
        /// <summary>
        /// Used as the move vector whenever control is off; AddForceOutside turns control off for
        /// its duration and resets this to zero when done.
        /// </summary>
        private Vector3 outsideAddForce = Vector3.zero;
        private bool isEnableJump = true;
        private bool isEnableControll = true;
        // デバッグ用
        [SerializeField]
        private bool isDebugDraw = false;
        // ドラゴンロボトイベント待ち合わせ用
        [NonSerialized]
        public Action<string> dragonDiveActionCallback;
		private NavMeshAgent navMeshAgent;
		private int originNavMeshPriority;
		/// <summary>
		/// Original avoidancePriority plus 10, applied while the player is still; in Unity a larger
		/// value means lower avoidance importance.
		/// </summary>
		private int idleNavMeshPriority;

		public static PlayerController ActiveInstance {
			get {
				return PlayerController.activeInstance;
			}
			private set {
				PlayerController.activeInstance = value;
			}
		}

        public bool IsEnableJump
        {
            get
            {
                return isEnableJump;
            }
            set
            {
                isEnableJump = value;
            }
        }

        // play操作が機能するか
        public bool IsEnableControll
        {
            get
            {
                return isEnableControll;
            }
            set
            {
                isEnableControll = value;

                if (playerCharacterMovement)
                {
                    // キャラの目玉向き更新
                    playerCharacterMovement.IsEnableLookAt = value;

                    // Look-at normally follows the control flag, but during a daily conversation
                    // it is forced on.
                    if (ConversationSequencer.Instance.IsDailyConversation)
                    {
                        playerCharacterMovement.IsEnableLookAt = true;
                    }
                }
            }
        }

        // 足場を取得する
        public FieldActionManager FieldActionManager
        {
            get
            {
                return this.fieldActionManager;
            }
		}

        public bool IsServe
        {
            get
            {
                return isServe;
            }
            set
            {
                isServe = value;
            }
        }

        // 力を加える
        public void SetOutsideForce(Vector3 force, float time)
        {
            // A call made while a force is still running is ignored, so the first force and
            // duration stay in effect.
            if (isRunningAddForce)
            {
                return;
            }

            outsideAddForce = force;
            StartCoroutine(AddForceOutside(time));
        }

		public void ChangeModel(int idx)
		{
			GameObject currentModel = null;
			// The current model is the first direct child whose name contains "Chara"; its scale
			// is carried over to the new model. idx must be a valid index into modelPrefabs.
			foreach (Transform child in transform)
			{
				if (child.name.Contains("Chara"))
				{
					currentModel = child.gameObject;
					break;
				}
			}

			// スケール保存
			Vector3 currentScale = Vector3.one;
			if (currentModel)
			{
				currentScale = currentModel.transform.localScale;
				// DestroyImmediate removes the old model at once rather than at frame end, so a
				// search later in the same frame does not find it again.
				DestroyImmediate(currentModel);
			}

			GameObject model = Instantiate(modelPrefabs[idx]) as GameObject;
			model.transform.parent = transform;
			model.transform.localPosition = Vector3.zero;
			model.transform.localEulerAngles = Vector3.zero;
			// スケール指定
			model.transform.localScale = currentScale;
			model.name = modelPrefabs[idx].name;
		}

        public void DragonDiveActionEvent(string param)
        {
            if (dragonDiveActionCallback != null)
            {
                dragonDiveActionCallback(param);
            }
        }

        void Awake()
        {
            // The index comes from PlayerModelSelector on the same object, which must exist
            // whenever prefabs are assigned.
            if (this.modelPrefabs.Length > 0) {
				this.ChangeModel(this.GetComponent<PlayerModelSelector>().GetModelIndex());
			}

            SceneSequencer.OnBeforeLoadScene += this.OnBeforeLoadScene;
            SceneSequencer.OnAfterLoadScene += this.OnAfterLoadScene;
            SceneSequencer.OnFadeInFinished += this.OnFadeInFinished;

            ConversationSequencer.OnStarted += this.ConversationOnStarted;
            ConversationSequencer.OnFinished += this.ConversationOnFinished;
        }

		// Use this for initialization
		void Start()
		{
			this.characterMovement = this.GetComponent<CharacterMovement>();
			this.playerCharacterMovement = this.GetComponent<PlayerCharacterMovement>();

            this.myDragonAI = this.GetComponent<DragonAIController>();

			// デバッグウィンドウ登録
			IMGUIWindowOwner owner = IMGUIWindowOwner.Instance;
			if (owner && this.isDebugDraw == true)
			{
				var size = owner.GuiScreenSize;
				var windowSize = new Vector2(320, 320);
				Rect rect = new Rect(size.x - windowSize.x, 0, windowSize.x, windowSize.y);
				var entry = new IMGUIWindowOwner.Entry(rect, "Player", this.WindowCallback);
				owner.AddEntry(entry);
			}
			// Update uses this when a DragonAIController is present and jumping is enabled.
			this.fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");

			// ナビメッシュ取得
			this.navMeshAgent = this.GetComponentInChildren<NavMeshAgent>();
			if (this.navMeshAgent)
			{
				this.originNavMeshPriority = this.navMeshAgent.avoidancePriority;
				this.idleNavMeshPriority = this.originNavMeshPriority + 10;
			}
		}

        void OnDestroy()
        {
            StopCoroutine("AddForceOutside");
            this.outsideAddForce = Vector3.zero;

            SceneSequencer.OnBeforeLoadScene -= this.OnBeforeLoadScene;
            SceneSequencer.OnAfterLoadScene -= this.OnAfterLoadScene;
            SceneSequencer.OnFadeInFinished -= this.OnFadeInFinished;

            ConversationSequencer.OnStarted -= this.ConversationOnStarted;
            ConversationSequencer.OnFinished -= this.ConversationOnFinished;
        }

        void OnEnable()
        {
            // The last enabled controller becomes ActiveInstance; disabling any controller sets it
            // to null.
            PlayerController.ActiveInstance = this;
        }

        void OnDisable()
        {
            PlayerController.ActiveInstance = null;
        }

        private void OnBeforeLoadScene()
        {
            this.IsEnableControll = false;
        }

        private void OnAfterLoadScene(UnityEngine.SceneManagement.Scene scene)
        {
            // Only a load of the active scene disables control; other loaded scenes are ignored.
            if (scene != UnityEngine.SceneManagement.SceneManager.GetActiveScene())
            {
                return;
            }

            this.IsEnableControll = false;
        }

        private void OnFadeInFinished()
        {
            this.IsEnableControll = true;
        }

		private void ConversationOnStarted()
		{
			this.IsEnableControll = false;
		}
        
		private void ConversationOnFinished()
		{
			this.IsEnableControll = true;
		}

        // Update is called once per frame
        void Update()
        {
            // Input is read only when control is on, the game is not paused and the dragon is not
            // approaching a dish.
            if (!this.IsEnableControll)
            {
                return;
            }

            if (PauseManager.IsPaused)
            {
                return;
            }

            if (DragonStatus.Instance.IsDishGetApproach)
            {
                return;
            }
			
            if (this.IsEnableJump)
            {
                // 上昇力
                if (this.myDragonAI)
                {
                    // While connected to a dragon-ride field action, flapping is blocked and any
                    // pending jump is dropped.
                    FieldAction fieldAction = this.fieldActionManager.GetConnectedFieldAction();

                    if (fieldAction != null && fieldAction.IsDragonRideAction)
                    {
                        this.inputJump = false;
                    }
                    else
                    {
                        if (InputHelper.GetButtonDown(InputAlias.FlapWings))
                        {
                            this.inputJump = true;
                        }
                    }
                }
                else
                {
                    if (InputHelper.GetButtonDown(InputAlias.Jump))
                    {
                        this.inputJump = true;
                    }
                }

                // 滑空
                if (InputHelper.GetButton(InputAlias.Descend))
                {
                    this.inputFall = true;
                }
                else
                {
                    this.inputFall = false;
                }

                // Example: with fallDuration 0.7, tapping Descend keeps inputFall true for about
                // 0.7 seconds after release; the timer never goes below 0.
                this.currentFallDuration -= Time.deltaTime;
                this.currentFallDuration = Mathf.Max(currentFallDuration, 0f);

                if (InputHelper.GetButtonDown(InputAlias.Descend))
                {
                    this.currentFallDuration = this.fallDuration;
                }

                if (this.currentFallDuration > 0)
                {
                    this.inputFall = true;
                }
            }

            if (this.myDragonAI)
            {
                this.myDragonAI.UpdateAnimatorLayerWeight();
            }
        }

		void FixedUpdate()
		{
            if (Camera.main == null)
            {
                return;
            }

			Transform cameraTransform = Camera.main.transform;
            // The outside force is used as is when control is off or the dragon is approaching a
            // dish.
            Vector3 inputVector = this.outsideAddForce;

            if (this.IsEnableControll && !(DragonStatus.Instance.IsDishGetApproach))
            {
                this.inputMove.x = cInput.GetAxis(InputAlias.Horizontal);
                this.inputMove.y = cInput.GetAxis(InputAlias.Vertical);

                // 下記はスティックの入力が最高速をこえるとおかしな挙動になっているので正規化する
                this.inputMove.Normalize();

                // Flattening the camera forward onto the XZ plane keeps a tilted camera from
                // adding vertical motion or slowing forward movement.
                Vector3 forward = Vector3.Scale(cameraTransform.forward, new Vector3(1f, 0f, 1f)).normalized;
                inputVector = cameraTransform.right * this.inputMove.x + forward * this.inputMove.y;

                // Example: walkRate 0.5 cuts a unit input to length 0.5; a tired dragon on the
                // ground is then scaled again by TiredRate.
                if (InputHelper.GetButton(InputAlias.Walk) || this.isServe)
                {
                    inputVector *= this.walkRate;
                }

                // 疲れているのもここで速度調整してしまう
                if (this.myDragonAI && DragonStatus.Instance.IsTired && this.characterMovement.IsGrounded)
                {
                    inputVector *= this.myDragonAI.TiredRate;
                }
            }

			// 動いている最中はナビメッシュの優先度を落とす
			if(this.navMeshAgent)
			{
				float moveMagnitude = inputVector.magnitude;
				// Any nonzero vector counts as moving, including an outside force.
				if (moveMagnitude > 0f)
				{
					this.navMeshAgent.avoidancePriority = this.originNavMeshPriority;
				}
				else
				{
					this.navMeshAgent.avoidancePriority = this.idleNavMeshPriority;
				}
			}
            
			this.characterMovement.Move(inputVector, this.inputJump, this.inputFall, this.inputMove.x);

			// The jump request is used up once per physics step, so one press makes one jump.
			this.inputJump = false;
		}

		void OnAnimatorMove()
		{
		}

		/// <summary>
		/// Debug window body, registered in Start only when isDebugDraw is set.
		/// </summary>
		private void WindowCallback(int windowID)
		{
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("input: {0}, {1:f2}, {2}\n", this.inputMove, this.inputMove.magnitude, this.inputJump);
            builder.AppendFormat("- - - - - - - - - -\n{0}", this.characterMovement.GetInfo());

			GUILayout.Label(builder.ToString());
			GUI.DragWindow();
		}

        // 壁判定で移動してしまうのを防ぐ
        private IEnumerator AddForceOutside(float time)
        {
            if (this.isRunningAddForce)
            {
                yield break;
            }

            this.IsEnableControll = false;
            this.isRunningAddForce = true;

            // Counts down with PauseManager.DeltaTime, then clears the force and restores control
            // and the running flag.
            float currentTime = time;

            while(currentTime >= 0f)
            {
                currentTime -= PauseManager.DeltaTime;

                yield return null;
            }

            this.outsideAddForce = Vector3.zero;

            this.IsEnableControll = true;
            this.isRunningAddForce = false;
            yield break;
        }
    }
}
