/*
 * Switches control between a player character and a dragon it can ride, moving the player onto and
 * off a bone of the dragon with a shader fade around each change. SetPlayer must run before any
 * switch to cache the player's and camera's components, and Start caches the dragon's.
 * ChangeControl picks DragonControl or PlayerControl from isDragonControl, and each starts its
 * coroutine only while isRunning and isWait are both clear. When a coroutine completes, ActionWait
 * blocks further switching for actionInterval seconds. While riding, Update pins the player to the
 * bone and mirrors the dragon's RideDragonMotion onto a paired player and dragon animation.
 */
using UnityEngine;
using UnityEngine.AI;
using RootMotion.FinalIK;
using UnityStandardAssets.Cameras;
using RaldaVo;

namespace BRIMELIN
{
    /// <summary>
    /// <see cref="DragonRideControl"/>
    /// </summary>
    public class DragonRideControlManager : MonoBehaviour
    {
        /// <summary>
        /// 騎乗ドラゴンのモーションの種類.
        /// </summary>
        public enum RideDragonMotionType
        {
            /// <summary>
            /// NoneType.
            /// </summary>
            None = -1,

            /// <summary>
            /// Idle状態.
            /// </summary>
            Idle = 0,

            /// <summary>
            /// 走りアニメーション.
            /// </summary>
            Run,

            /// <summary>
            /// 空中のIdle状態.
            /// </summary>
            AirIdle,

            /// <summary>
            /// グライド状態.
            /// </summary>
            FlyGlid,

            /// <summary>
            /// スウープ.
            /// </summary>
            Swoop,
        }

        #region Animation Name.

        /// <summary>
        /// プレイヤー乗馬時のジャンプアニメーション.
        /// </summary>
        private const string playerJumpAnimationName = "@Jump_b";

        /// <summary>
        /// プレイヤー乗馬時のIdle01アニメーション.
        /// </summary>
        private const string playerRide01AnimationName = "@RideIdle01";

        /// <summary>
        /// プレイヤー乗馬時のIdle02アニメーション.
        /// </summary>
        private const string playerRide02AnimationName = "@RideIdle02";

        /// <summary>
        /// プレイヤー乗馬時のIdle03アニメーション.
        /// </summary>
        private const string playerRide03AnimationName = "@RideIdle03";

        /// <summary>
        /// プレイヤー乗馬時のIdle04アニメーション.
        /// </summary>
        private const string playerRide04AnimationName = "@RideIdle04";

        /// <summary>
        /// ドラゴンのIdleアニメーション.
        /// </summary>
        private const string dragonIdelAnimationName = "@Idle01";

        /// <summary>
        /// ドラゴンの走りアニメーション.
        /// </summary>
        private const string dragonRunAnimationName = "@Run";

        /// <summary>
        /// ドラゴンの歩行アニメーション.
        /// </summary>
        private const string dragonWalkAnimationName = "@Walk";

        /// <summary>
        /// ドラゴンの空中のIdleアニメーション.
        /// </summary>
        private const string dragonAirIdleAnimationName = "@AirIdle01";

        /// <summary>
        /// ドラゴンのグライドアニメーション.
        /// </summary>
        private const string dragonFlyGlidAnimationName = "@FlyGlid";

        /// <summary>
        /// ドラゴンのスウープアニメーション.
        /// </summary>
        private const string dragonSwoopAnimationName = "@Swoop";

        #endregion

        /// <summary>
        /// ドラゴンの騎乗開始の高さの補正値.
        /// </summary>
        [SerializeField]
        private float dragonRideInOffsetHeight = 0.4f;

        /// <summary>
        /// ドラゴンの降馬終了の高さの補正値.
        /// </summary>
        [SerializeField]
        private float dragonGetOffOffsetHeight = 0.8f;

        /// <summary>
        /// ドラゴンの騎乗開始タイム.
        /// </summary>
        [SerializeField]
        private float dragonRideInTime = 0.3f;

        /// <summary>
        /// ドラゴンの降馬タイム.
        /// </summary>
        [SerializeField]
        private float dragonGetOffTime = 0.4f;

        /// <summary>
        /// ドラゴンのモデル名.
        /// </summary>
        [SerializeField]
        private string dragonModelName = "Dragon02_01";

        /// <summary>
        /// 搭乗時のカメラの距離オフセット値.
        /// </summary>
        [SerializeField]
        private float rideCameraDistanceOffset = 0.7f;

        /// <summary>
        /// キャラクターのアタッチボーン名.
        /// </summary>
        [SerializeField]
        private string charaAttachBornName = "Chara_AttachBone";

        /// <summary>
        /// 乗馬後の操作の再開インターバル時間.
        /// </summary>
        [SerializeField]
        private float actionInterval = 0.5f;

        /// <summary>
        /// ※カメラが壁に埋まるのを防ぐためのパーツを＆を回避.
        /// </summary>
        [SerializeField]
        private GameObject cameraWallClip;

        /// <summary>
        /// Dragon root that Start searches for the attach bone and the model, and that supplies the
        /// AI, movement, controller, nav agent and colliders; it must be assigned before Start
        /// runs.
        /// </summary>
        [SerializeField]
        private GameObject dragon;

        /// <summary>
        /// 現在の騎乗中ドラゴンモーション.
        /// </summary>
        private RideDragonMotionType currentRideDragonMotion = RideDragonMotionType.None;

        /// <summary>
        /// プレイヤー.
        /// </summary>
        private GameObject player;

        /// <summary>
        /// FreeLookCam.
        /// </summary>
        private FreeLookCam cam;

        /// <summary>
        /// DragonControlフラグ.
        /// </summary>
        private bool isDragonControl;

        /// <summary>
        /// Player側のアタッチボーン.
        /// </summary>
        private GameObject charaAttachBorn;

        /// <summary>
        ///　ドラゴンのモデル.
        /// </summary>
        private GameObject dragonModel;

        /// <summary>
        /// ドラゴンとの位置オフセット値.
        /// </summary>
        private Vector3 ridePositionOffset;

        /// <summary>
        /// 実行中かどうか.
        /// </summary>
        private bool isRunning;

        /// <summary>
        /// 待機フラグ.
        /// </summary>
        private bool isWait;

        /// <summary>
        /// モーション更新フラグ.
        /// </summary>
        private bool isMotionUpdateRequest;

        /// <summary>
        /// プレイヤー側の<see cref="Rigidbody"/>.
        /// </summary>
        private Rigidbody playerRigidbody;

        /// <summary>
        /// プレイヤー側の<see cref="Collider"/>.
        /// </summary>
        private Collider[] playerColliders;

        /// <summary>
        /// プレイヤー側の<see cref="PlayerController"/>.
        /// </summary>
        private PlayerController playerController;

        /// <summary>
        /// プレイヤー側の<see cref="PlayerCharacterMovement"/>.
        /// </summary>
        private PlayerCharacterMovement playerCharacterMovement;

        /// <summary>
        /// プレイヤー側の<see cref="GrounderFBBIK"/>.
        /// </summary>
        private GrounderFBBIK playerGrounder;

        /// <summary>
        /// プレイヤー側の<see cref="EventAnimationHelper"/>.
        /// </summary>
        private EventAnimationHelper playerEventAnimationHelper;

        /// <summary>
        /// プレイヤー側の<see cref="NavMeshMoveInvalidator"/>.
        /// </summary>
        private NavMeshMoveInvalidator playerNavMeshMoveInvalidator;

        /// <summary>
        /// プレイヤー側の<see cref="LocalShaderScript"/>.
        /// </summary>
        private LocalShaderScript playerLocalShaderScript;

        /// <summary>
        /// ドラゴン側の<see cref="DragonAIController"/>.
        /// </summary>
        private DragonAIController dragonAIController;

        /// <summary>
        /// ドラゴン側の<see cref="DragonCharacterMovement"/>.
        /// </summary>
        private DragonCharacterMovement dragonCharacterMovement;

        /// <summary>
        /// ドラゴン側の<see cref="PlayerController"/>.
        /// </summary>
        private PlayerController dragonPlayerController;
        /// <summary>
        /// ドラゴン側の<see cref="NavMeshAgent"/>.
        /// </summary>
        private NavMeshAgent dragonNavMeshAgent;

        /// <summary>
        /// ドラゴン側の<see cref="Collider"/>.
        /// </summary>
        private Collider[] dragonColliders;

        /// <summary>
        /// ドラゴン側の<see cref="LookAtIK"/>.
        /// </summary>
        private LookAtIK dragonModelLookAtIK;

        /// <summary>
        /// ドラゴン側の<see cref="EventAnimationHelper"/>.
        /// </summary>
        private EventAnimationHelper dragonEventAnimationHelper;

        /// <summary>
        /// カメラ制御用の<see cref="ProtectCameraFromWallClip"/>.
        /// </summary>
        private ProtectCameraFromWallClip protectCameraFromWallClip;

        /// <summary>
        /// <see cref="FieldActionManager"/>.
        /// </summary>
        private FieldActionManager fieldActionManager;

        /// <summary>
        /// <see cref="DragonStatus"/> から取得した<see cref="DragonControl"/>フラグ.
        /// </summary>
        [HideInInspector]
        public bool IsDragonControl
        {
            get { return isDragonControl; }
            // Setting this changes only the flag that Update and ChangeControl read; it runs
            // neither transition, so every component stays as it was.
            set { isDragonControl = value; }
        }

        /// <summary>
        /// プレイヤー本体（Chara_01のオブジェクト）をセットアップします.
        /// </summary>
        /// <param name="_player">プレイヤー本体（Chara_01）.</param>
        public void SetPlayer(GameObject _player, FreeLookCam _cam)
        {
            // Player.
            this.player = _player;
            this.cam = _cam;
            // RideInDragon, GetOffDragon and DragonControl use each of these lookups directly, so
            // the player must carry all of them.
            this.playerRigidbody = this.player.GetComponent<Rigidbody>();
            this.playerColliders = this.player.GetComponents<Collider>();
            this.playerController = this.player.GetComponent<PlayerController>();
            this.playerCharacterMovement = this.player.GetComponent<PlayerCharacterMovement>();
            this.playerGrounder = this.player.GetComponent<GrounderFBBIK>();
            this.playerNavMeshMoveInvalidator = this.player.GetComponent<NavMeshMoveInvalidator>();
            // Found on the player or any child; both transitions fade the player through its
            // fadeAlpha.
            this.playerLocalShaderScript = this.player.GetComponentInChildren<LocalShaderScript>();

            // Camera.
            this.protectCameraFromWallClip = this.cam.GetComponent<ProtectCameraFromWallClip>();

            // A new helper is built on each SetPlayer call, replacing the previous one along with
            // the cached components.
            this.playerEventAnimationHelper = new EventAnimationHelper();
            this.playerEventAnimationHelper.Setup(this.player);
        }

        /// <summary>
        /// If a transition or ActionWait coroutine is stopped along with the object, isRunning or
        /// isWait would otherwise stay set and DragonControl and PlayerControl would return early
        /// from then on.
        /// </summary>
        private void OnDisable()
        {
            // Enable無効化時は待機状態解除.
            this.isWait = false;
            this.isMotionUpdateRequest = false;
            this.isRunning = false;
        }

        #region MonoBehaviour.
        /// <summary>
        /// Start.
        /// </summary>
        private void Start()
        {
            // The attach bone becomes the player's parent and the camera target while riding.
            this.charaAttachBorn = Utility.FindDeepChild(this.dragon.transform, this.charaAttachBornName, false).gameObject;

            this.dragonModel = Utility.FindDeepChild(this.dragon.transform, this.dragonModelName, true).gameObject;

            // The bone must be active because the player is parented under it while riding, and a
            // child of an inactive object is inactive too.
            this.charaAttachBorn.SetActive(true);

            // AI and nav agent run while the dragon is riderless; its PlayerController and
            // colliders run while it is ridden, as toggled by the two transitions.
            this.dragonAIController = this.dragon.GetComponent<DragonAIController>();
            this.dragonCharacterMovement = this.dragon.GetComponent<DragonCharacterMovement>();
            this.dragonPlayerController = this.dragon.GetComponent<PlayerController>();
            this.dragonNavMeshAgent = this.dragon.GetComponent<NavMeshAgent>();
            this.dragonColliders = this.dragon.GetComponents<Collider>();
            // LookAtIK comes from the model found by dragonModelName, not from the dragon root.
            this.dragonModelLookAtIK = this.dragonModel.GetComponent<LookAtIK>();

            this.dragonEventAnimationHelper = new EventAnimationHelper();
            this.dragonEventAnimationHelper.Setup(this.dragon);
            // Turned off only for the dragon, whose PlayerController RideInDragon enables and
            // GetOffDragon disables.
            this.dragonEventAnimationHelper.IsAutoDisablePlayerController = false;

            // Both later uses test this for null first.
            this.fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");
        }

        /// <summary>
        /// Update.
        /// </summary>
        private void Update()
        {
            // Player操作時は処理止めておく.
            if (!this.isDragonControl)
            {
                // Nothing is pinned or animated while the player is on foot.
                return;
            }

            // 位置補完.
            // NOTE : 弾き処理による乗馬時のキャラクターのズレを防ぐ為に固定する.
            this.player.transform.localPosition = Vector3.zero;
            // Position and rotation are reset relative to the attach bone every frame, before the
            // dive check, so the rider stays in place during a dive as well.
            this.player.transform.localRotation = Quaternion.identity;

            bool isDive = SingletonMonoBehaviour<DragonStatus>.Instance.IsDive;

            // During a dive no animation change or helper update happens here; the request flag
            // forces the pair for the current motion to be reapplied on the first frame after the
            // dive, even if RideDragonMotion did not change.
            if (isDive)
            {
                this.isMotionUpdateRequest = true;
                return;
            }

            //ドラゴンのモーションが変わった時、プレイヤーのアニメーション変更.
            if (this.currentRideDragonMotion != this.dragonCharacterMovement.RideDragonMotion || this.isMotionUpdateRequest)
            {
                // Example: the motion goes from Idle to Run while IsTired is true, so the player
                // gets RideIdle03 and the dragon Walk; None has no case and changes nothing.
                switch (this.dragonCharacterMovement.RideDragonMotion)
                {
                    case RideDragonMotionType.Idle:
                        {
                            this.playerEventAnimationHelper.ChangeAnimation(playerRide01AnimationName);
                            this.dragonEventAnimationHelper.ChangeAnimation(dragonIdelAnimationName);
                        }
                        break;

                    case RideDragonMotionType.Run:
                        {
                            this.playerEventAnimationHelper.ChangeAnimation(playerRide03AnimationName);

                            // Tiredness is read only when a change fires, so becoming tired
                            // mid-run keeps the run animation until the motion changes or a dive
                            // ends.
                            if (SingletonMonoBehaviour<DragonStatus>.Instance.IsTired)
                            {
                                this.dragonEventAnimationHelper.ChangeAnimation(dragonWalkAnimationName);
                            }
                            else
                            {
                                this.dragonEventAnimationHelper.ChangeAnimation(dragonRunAnimationName);
                            }
                        }
                        break;

                    case RideDragonMotionType.AirIdle:
                        {
                            this.playerEventAnimationHelper.ChangeAnimation(playerRide02AnimationName);
                            this.dragonEventAnimationHelper.ChangeAnimation(dragonAirIdleAnimationName);
                        }
                        break;

                    case RideDragonMotionType.FlyGlid:
                        {
                            this.playerEventAnimationHelper.ChangeAnimation(playerRide04AnimationName);
                            this.dragonEventAnimationHelper.ChangeAnimation(dragonFlyGlidAnimationName);
                        }
                        break;

                    // Swoop reuses the same player pose as AirIdle.
                    case RideDragonMotionType.Swoop:
                        {
                            this.playerEventAnimationHelper.ChangeAnimation(playerRide02AnimationName);
                            this.dragonEventAnimationHelper.ChangeAnimation(dragonSwoopAnimationName);
                        }
                        break;
                }
            }

            // 前回のモーションと保存.
            this.currentRideDragonMotion = this.dragonCharacterMovement.RideDragonMotion;
            // Together with storing the motion above, clearing the request makes the switch fire
            // once per change instead of every frame.
            this.isMotionUpdateRequest = false;

            // Both helpers advance only while riding and not diving.
            this.playerEventAnimationHelper.Update();
            this.dragonEventAnimationHelper.Update();
        }
        #endregion

        /// <summary>
        /// 操作待ち.
        /// </summary>
        private System.Collections.IEnumerator ActionWait()
        {
            // A second call while a wait is pending ends at once, so the first wait is neither
            // shortened nor extended.
            if (this.isWait)
            {
                yield break;
            }

            this.isWait = true;
            // With the default 0.5, DragonControl and PlayerControl return early for half a second
            // after a transition finishes; WaitForSeconds uses scaled time, so a timeScale of zero
            // holds the wait.
            yield return new WaitForSeconds(this.actionInterval);
            this.isWait = false;
        }

        /// <summary>
        /// 操作切り替え.
        /// </summary>
        public void ChangeControl()
        {
            var prevDragonControl = this.isDragonControl;

            if (this.isDragonControl)
            {
                this.PlayerControl();
            }
            else
            {
                this.DragonControl();
            }

            // StartCoroutine runs a coroutine synchronously up to its first yield: GetOffDragon
            // clears isDragonControl before it yields, so this comparison sees getting off at
            // once, while RideInDragon sets the flag after its first fade and clears connected
            // actions itself. A refused or failed switch leaves the flag unchanged and removes
            // nothing.
            if (prevDragonControl != this.isDragonControl)
            {
                if (this.fieldActionManager)
                {
                    this.fieldActionManager.RemoveAllConnectedFieldAction();
                }
            }
        }

        /// <summary>
        /// ドラゴン操作(騎乗)の切り替えを行う処理.
        /// </summary>
        /// <returns>The drgon control.</returns>
        private System.Collections.IEnumerator RideInDragon()
        {
            // Set first so DragonControl and PlayerControl refuse new requests for the whole
            // transition.
            this.isRunning = true;

            // ドラゴンとプレイヤーの距離を記録.
            this.ridePositionOffset = this.player.transform.position - this.charaAttachBorn.transform.position;
            // Only the horizontal offset is kept; GetOffDragon adds it to the bone's later
            // position to pick where the player steps down. Example: a player at (3,0,5) and a
            // bone at (2,1.5,4) give (1,0,1).
            this.ridePositionOffset.y = 0.0f;

            // Player操作OFF.
            this.playerRigidbody.isKinematic = true;

            // A kinematic body and disabled colliders keep the player from moving or colliding
            // while it fades out.
            foreach (Collider collider in this.playerColliders)
            {
                collider.enabled = false;
            }

            this.playerController.enabled = false;
            this.playerGrounder.enabled = false;

            // The dragon's AI is reset and stopped before the fade, so it no longer acts while the
            // player disappears.
            this.dragonAIController.ResetState();
            this.dragonAIController.enabled = false;

            // プレイヤーのシェーダーを徐々に下げる.
            var waitTimeMax = this.dragonRideInTime * 0.5f;
            // Each fade lasts half of dragonRideInTime, so the default 0.3 gives 0.15 s out and
            // 0.15 s back in; GetOffDragon uses the same length.
            var waitTime = waitTimeMax;

            while (waitTime > 0)
            {
                // Alpha falls linearly from 1; with 0.05 s frames it reads 1.0, 0.667 and 0.333,
                // and the exact 0 is set after the loop because the last value in the loop stays
                // above zero.
                this.playerLocalShaderScript.fadeAlpha = waitTime / waitTimeMax;
                waitTime -= Time.deltaTime;
                yield return null;
            }

            this.playerLocalShaderScript.fadeAlpha = 0.0f;

            this.playerEventAnimationHelper.EventStart();

            this.playerEventAnimationHelper.ChangeAnimation(playerRide01AnimationName, true);

            // Parented to the bone and zeroed, the player now follows the dragon; Update keeps
            // re-zeroing it because the body is dynamic again below.
            this.player.transform.SetParent(this.charaAttachBorn.transform);
            this.player.transform.localPosition = Vector3.zero;

            // The body is dynamic again but with a tiny mass, 0.01 against the 1.0 restored on
            // getting off.
            this.playerRigidbody.isKinematic = false;
            this.playerRigidbody.mass = 0.01f;
            this.playerRigidbody.velocity = Vector3.zero;

            this.playerController.enabled = false;

            this.playerNavMeshMoveInvalidator.OnRideInDragon();

            // ドラゴン操作ON.
            this.dragonAIController.ResetState();
            this.dragonAIController.enabled = false;
            this.dragonCharacterMovement.EventAnimationEnd();

            // From here the dragon is driven by its PlayerController instead of the nav agent, and
            // its colliders take over because the player's stay off while riding.
            this.dragonPlayerController.enabled = true;
            this.dragonNavMeshAgent.enabled = false;

            foreach (Collider collider in this.dragonColliders)
            {
                collider.enabled = true;
            }

            this.dragonEventAnimationHelper.EventStart();
            this.dragonEventAnimationHelper.ChangeAnimation(dragonIdelAnimationName, true);

            SingletonMonoBehaviour<DragonStatus>.Instance.IsRide = true;

            // With the Player tag, FieldActionAdapter triggers react to the dragon's colliders
            // while it is ridden.
            this.dragon.tag = "Player";

            // Look IK stays off while ridden and is turned back on when the player gets off.
            this.dragonModelLookAtIK.enabled = false;

            // The camera follows the bone and is pulled out by rideCameraDistanceOffset;
            // GetOffDragon sets the offset back to 0.
            this.cam.SetTarget(this.charaAttachBorn.transform);
            this.protectCameraFromWallClip.DistanceOffset = this.rideCameraDistanceOffset;

            // None never equals a motion the dragon reports, so Update applies a pair on the first
            // ridden frame.
            this.currentRideDragonMotion = RideDragonMotionType.None;

            // Control switches here, halfway through, while the player is invisible; Update starts
            // pinning and animating from the next frame.
            this.isDragonControl = true;

            if (this.fieldActionManager)
            {
                this.fieldActionManager.RemoveAllConnectedFieldAction();
            }

            // シェーダーの値を戻す.
            waitTime = waitTimeMax;

            while (waitTime > 0)
            {
                // Reverse ramp from 0 up to 1, then set to exactly 1 after the loop.
                this.playerLocalShaderScript.fadeAlpha = 1.0f - waitTime / waitTimeMax;
                waitTime -= Time.deltaTime;
                yield return null;
            }

            this.playerLocalShaderScript.fadeAlpha = 1.0f;

            // The optional wall-clip object stays off while riding and is turned back on after
            // getting off.
            if (this.cameraWallClip)
            {
                this.cameraWallClip.SetActive(false);
            }

            this.isRunning = false;
            // The transition is finished; ActionWait now holds off the next switch for
            // actionInterval.
            this.StartCoroutine(this.ActionWait());
        }

        /// <summary>
        /// ドラゴンに乗ります.
        /// </summary>
        public void DragonControl()
        {
            // activeInHierarchy is checked because a coroutine cannot be started on an inactive
            // object; isRunning and isWait reject requests during a transition and during the
            // cooldown after it.
            if (!this.gameObject.activeInHierarchy || this.isRunning || this.isWait)
            {
                return;
            }

            // Also refused while the player's controller has control disabled or its movement's
            // IsEnableRideDragon returns false.
            if (!this.playerController.IsEnableControll || !this.playerCharacterMovement.IsEnableRideDragon())
            {
                return;
            }

            StartCoroutine(this.RideInDragon());
        }

        /// <summary>
        /// ドラゴンから降ります.
        /// </summary>
        /// <returns>The player.</returns>
        private System.Collections.IEnumerator GetOffDragon()
        {
            // ドラゴンが乗れる足場の確認.
            int areaMask = 1 << NavMesh.GetAreaFromName("Walkable");
            // Landing candidate: the bone's current position plus the horizontal offset recorded
            // when mounting. The offset is in world space, so it does not turn with the dragon.
            Vector3 sourcePosition = this.charaAttachBorn.transform.position + this.ridePositionOffset;
            NavMeshHit hit;
            // Nearest Walkable nav-mesh point within 1 unit of the candidate; if none is found,
            // the coroutine ends at once and the rider stays mounted.
            if (NavMesh.SamplePosition(sourcePosition, out hit, 1.0f, areaMask))
            {
                var diff = hit.position - this.dragon.transform.position;
                Ray ray = new Ray(this.dragon.transform.position, diff);
                int layerMask = 1 << LayerMask.NameToLayer("Ground");
                // A 0.2-radius sphere swept from the dragon's pivot to the landing point, over
                // exactly that distance, must hit nothing on the Ground layer between them.
                if (!Physics.SphereCast(ray, 0.2f, diff.magnitude, layerMask))
                {
                    // Starting 0.01 above the point keeps the upward ray from hitting the floor it
                    // stands on; Ground within 1 unit overhead blocks the dismount.
                    ray = new Ray(hit.position + new Vector3(0.0f, 0.01f, 0.0f), Vector3.up);
                    if (!Physics.Raycast(ray, 1.0f, layerMask))
                    {
                        // Every check passed; any earlier failure ends the coroutine with no state
                        // changed and without starting ActionWait.
                        this.isRunning = true;

                        // Moved from the bone to the dragon's own parent; the scale is reset and
                        // only the yaw is kept, so tilt inherited from the bone does not remain.
                        this.player.transform.SetParent(this.dragon.transform.parent);
                        this.player.transform.localScale = Vector3.one;
                        this.player.transform.localRotation = Quaternion.Euler(0.0f, this.player.transform.localRotation.eulerAngles.y, 0.0f);

                        // プレイヤーの機能を制限.
                        this.playerRigidbody.isKinematic = true;

                        foreach (var collider in this.playerColliders)
                        {
                            collider.enabled = false;
                        }

                        this.dragonPlayerController.enabled = false;
                        // Cleared before the first yield, which lets the check in ChangeControl
                        // see the change at once; Update stops pinning the player from the next
                        // frame.
                        this.isDragonControl = false;

                        // プレイヤーのシェーダーを徐々に下げる.
                        var waitTimeMax = this.dragonRideInTime * 0.5f;
                        // The fade-out has the same length as when mounting, half of
                        // dragonRideInTime.
                        var waitTime = waitTimeMax;

                        while (waitTime > 0)
                        {
                            this.playerLocalShaderScript.fadeAlpha = waitTime / waitTimeMax;
                            waitTime -= Time.deltaTime;
                            yield return null;
                        }

                        this.playerLocalShaderScript.fadeAlpha = 0.0f;

                        // Physics and control are restored only once the player is invisible, with
                        // the mass back at 1.0.
                        this.playerRigidbody.isKinematic = false;
                        this.playerRigidbody.mass = 1.0f;
                        this.playerRigidbody.velocity = Vector3.zero;

                        this.playerController.enabled = true;

                        foreach (var collider in this.playerColliders)
                        {
                            collider.enabled = true;
                        }

                        this.playerNavMeshMoveInvalidator.OnGetOffDragon();

                        // The dragon returns to AI and nav-agent movement with its colliders off,
                        // the reverse of RideInDragon.
                        this.dragonAIController.ResetState();
                        this.dragonAIController.enabled = true;

                        this.dragonPlayerController.enabled = false;

                        this.dragonNavMeshAgent.enabled = true;

                        foreach (var collider in this.dragonColliders)
                        {
                            collider.enabled = false;
                        }

                        SingletonMonoBehaviour<DragonStatus>.Instance.IsRide = false;

                        this.playerEventAnimationHelper.EventEnd(true);
                        this.dragonEventAnimationHelper.EventEnd(false);

                        // Restoring the tag stops field-action triggers from reacting to the
                        // dragon.
                        this.dragon.tag = "Dragon";

                        this.dragonModelLookAtIK.enabled = true;

                        this.cam.SetTarget(this.player.transform);
                        this.protectCameraFromWallClip.DistanceOffset = 0;

                        // The player is placed on the sampled nav-mesh point while invisible, then
                        // levelled to pure yaw.
                        this.player.transform.position = hit.position;
                        var eulerY = this.player.transform.eulerAngles.y;
                        this.player.transform.rotation = Quaternion.Euler(0.0f, eulerY, 0.0f);

                        // Fade back in over the same length, ending at exactly 1.
                        var offWaitTime = waitTimeMax;

                        while (offWaitTime > 0f)
                        {
                            this.playerLocalShaderScript.fadeAlpha = 1.0f - offWaitTime / waitTimeMax;
                            offWaitTime -= Time.deltaTime;
                            yield return null;
                        }

                        this.playerLocalShaderScript.fadeAlpha = 1.0f;

                        if (this.cameraWallClip)
                        {
                            this.cameraWallClip.SetActive(true);
                        }

                        this.isRunning = false;
                        // Same cooldown as after mounting.
                        this.StartCoroutine(this.ActionWait());

                        yield break;
                    }
                }
            }
        }

        /// <summary>
        /// プレイヤー操作に戻します.
        /// </summary>
        public void PlayerControl()
        {
            // Same guards as DragonControl; a dismount that finds no landing spot still passes
            // here and then does nothing.
            if (!this.gameObject.activeInHierarchy || this.isRunning || this.isWait)
            {
                return;
            }

            StartCoroutine(this.GetOffDragon());
        }
    }
}
