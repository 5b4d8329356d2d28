/*
 * Lets the player call the dragon to tackle a field obstacle, and breaks the obstacle if the
 * dragon is strong enough. Each frame Update checks the dragon, the player and the obstacle, and
 * shows a marker particle while the action is available. On the Action button it starts the
 * player's call animation and sends the dragon an attack instruction. The dragon's attack callback
 * spawns an attack effect and starts a coroutine that compares durability with the dragon's
 * physical ability. A win plays the break effect, records the obstacle as removed in its shared
 * condition, and destroys this object.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// The inspector fields below are defaults. Start always replaces durability, and replaces the
    /// model and break effect prefabs only when AttackObjectParam supplies them.
    /// </summary>
    public class FieldActionDragonAttackObject : FieldAction
    {
        private const string callAnimationName = "@Call";

        [SerializeField]
        private GameObject modelPrefab = null;

        [SerializeField]
        private GameObject modelMarkPrefab = null;

        [SerializeField]
        private GameObject dragonMovePoint = null;

        [SerializeField]
        private GameObject attackEffectPrefab = null;

        [SerializeField]
        private GameObject breakEffectPrefab = null;

        /// <summary>
        /// Holds one move-area size per dragon phase, indexed by the phase's integer value, so a
        /// phase whose value is 2 gets 0.75. The phase value must stay below the array length, or
        /// the lookup throws.
        /// </summary>
        [SerializeField]
        private float[] dragonMovePointAreaSize = new float[] { 0.0f, 0.5f, 0.75f, 1.0f };

        /// <summary>
        /// The object breaks when this is at or below the dragon's PhysicalAbility, so with 40 an
        /// ability of 40 breaks it and 39 does not.
        /// </summary>
        [SerializeField]
        private float durability = 40.0f;

        /// <summary>
        /// When false, a successful break only marks the obstacle condition as removed and leaves
        /// this object in the scene.
        /// </summary>
        [SerializeField]
        private bool isDestroyOnFieldActionEnd = true;

        /// <summary>
        /// Passed to the dragon's attack instruction unchanged.
        /// </summary>
        [SerializeField]
        private bool isMovingObject = false;

        private EventAnimationHelper eventAnimationHelper = null;
        /// <summary>
        /// True from the call until the player's call animation ends. OnDestroy uses it to close an
        /// event that is still open.
        /// </summary>
        private bool checkCallCancel = false;
        /// <summary>
        /// Keeps a second end coroutine from running while one is already in progress.
        /// </summary>
        private bool isEndEventRunning = false;
        private GameObject model = null;
        private ParticleSystem modelMarkParticle = null;
        private FieldActionManager fieldActionManager = null;
        private Transform dragonHead = null;
        /// <summary>
        /// Set by the dragon callback, so that the listener is removed on the next Update instead
        /// of inside the callback that the event is invoking.
        /// </summary>
        private bool isRequestRemoveListener = false;

        /// <summary>
        /// This is the shared removal record for this obstacle's spawn point. It is null when
        /// AttackObjectParam has no spawn point, and then removal is never recorded or checked.
        /// </summary>
        protected FieldObstacleCondition fieldObstacleCondition = null;

        public GameObject ModelPrefab
        {
            get
            {
                return modelPrefab;
            }
        }

        public GameObject ModelMarkPrefab
        {
            get
            {
                return modelMarkPrefab;
            }
        }

        public GameObject Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Finds the child named "Head" under the current dragon and caches it. A new lookup
        /// happens only while the cached value compares equal to null, for example after the head
        /// object is destroyed.
        /// </summary>
        public Transform DragonHead
        {
            get
            {
                if (dragonHead == null)
                {
                    dragonHead = Utility.FindDeepChild(SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon().transform, "Head", false);
                }

                return dragonHead;
            }
        }

        public delegate void OnActionStartCallback();
        /// <summary>
        /// Raised once per call, right after the dragon receives its attack instruction.
        /// </summary>
        public event OnActionStartCallback OnActionStart = null;

        public delegate void OnActionFinishedCallback();
        /// <summary>
        /// Raised when the dragon reports that its attack is done, before durability decides
        /// whether the object breaks.
        /// </summary>
        public event OnActionFinishedCallback OnActionFinished = null;

        /// <summary>
        /// Plays or stops the marker only when its state would change, so calling this every frame
        /// does not restart the effect. It does nothing if no marker was created.
        /// </summary>
        public void SetModelMark(bool active)
        {
            if (modelMarkParticle)
            {
                if (active)
                {
                    if (!modelMarkParticle.isPlaying)
                    {
                        modelMarkParticle.Play();
                    }
                }
                else
                {
                    if (modelMarkParticle.isPlaying)
                    {
                        modelMarkParticle.Stop();
                    }
                }
            }
        }

        // Use this for initialization
        protected virtual void Start()
        {
            // AttackObjectParam must be on the same object, because the spawn point, durability
            // and prefab overrides all come from it.
            AttackObjectParam param = GetComponent<AttackObjectParam>();
            if (param.SpawnPoint)
            {
                fieldObstacleCondition = SingletonMonoBehaviour<FieldObstacleConditionRepository>.Instance.GetCondition(param.SpawnPoint);
                // An obstacle already recorded as removed is destroyed at once, so a broken object
                // does not come back when the scene loads again.
                CheckObstacleRemoved();
            }

            durability = param.Durability;

            if (param.ModelPrefab)
            {
                modelPrefab = param.ModelPrefab;
            }

            if (param.BreakEffectPrefab)
            {
                breakEffectPrefab = param.BreakEffectPrefab;
            }

            eventAnimationHelper = new EventAnimationHelper();
            eventAnimationHelper.Setup();
            // The player's animation-finished event drives OnPlayerActionFinished, which closes
            // the call event.
            eventAnimationHelper.OnAnimationFinished += OnPlayerActionFinished;

            // モデルを読み込む
            if (modelPrefab)
            {
                // The model and the marker are parented to this object, so they move with it and
                // are destroyed with it.
                model = GameObject.Instantiate(modelPrefab, transform.position, transform.rotation, transform);
            }

            if (modelMarkPrefab)
            {
                GameObject modelMark = GameObject.Instantiate(modelMarkPrefab, transform.position, transform.rotation, transform);
                modelMarkParticle = modelMark.GetComponent<ParticleSystem>();
            }

            fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");
        }

        void OnDestroy()
        {
            if (checkCallCancel)
            {
                // Closes an event still open from a call, so the player is not left inside it when
                // this object goes away.
                eventAnimationHelper.EventEnd(false, true);
            }

            if (eventAnimationHelper != null)
            {
                eventAnimationHelper.OnAnimationFinished -= OnPlayerActionFinished;
            }

            if (SingletonMonoBehaviour<DragonStatus>.CheckInstance)
            {
                DragonAIController dragonAI = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
                if (dragonAI)
                {
                    // Detaches from the attack callback, so a later attack does not call back into
                    // a destroyed object.
                    dragonAI.attackActionCallback.RemoveListener(OnDragonActionFinished);
                }
            }
        }

        protected virtual void Update()
        {
            DragonAIController dragonAI = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
            if (dragonAI == null)
            {
                return;
            }

            // Performs the listener removal that OnDragonActionFinished requested.
            if (isRequestRemoveListener)
            {
                dragonAI.attackActionCallback.RemoveListener(OnDragonActionFinished);
                isRequestRemoveListener = false;
            }

            eventAnimationHelper.Update();

            // 実行中は処理しない
            if (IsRunning)
            {
                // While running, once the dragon is no longer in the FieldObjectAttack state, this
                // drops the listener and clears the running flag. In every case the frame ends
                // here.
                if (dragonAI == null || (dragonAI.CurrentState != DragonAIController.State.FieldObjectAttack))
                {
                    dragonAI.attackActionCallback.RemoveListener(OnDragonActionFinished);
                    IsRunning = false;
                }

                return;
            }

            bool preValue = IsLocalEnable;

            // フィールドアクション実行不能
            if (!IsEnableAction())
            {
                IsLocalEnable = false;
                SetModelMark(false);
                return;
            }

            IsLocalEnable = true;
            SetModelMark(true);

            if (!IsActive)
            {
                return;
            }

            // Action input starts the sequence: the player enters an event, faces the dragon and
            // plays the call clip, and then the dragon gets a tackle instruction.
            if (InputHelper.GetButtonDown(InputAlias.Action))
            {
                eventAnimationHelper.EventStart();

                // ドラゴンの方を向く
                eventAnimationHelper.LookAtTarget(dragonAI.transform);

                // アニメーション
                eventAnimationHelper.ChangeAnimation(callAnimationName, false, true, true, true);

                // The move point is sent as an offset from this object, not as a world position.
                Vector3 movePoint = dragonMovePoint.transform.position - transform.position;
                // The area size comes from the per-phase table. The Baby phase never reaches this
                // line, because IsEnableAction rejects it.
                dragonAI.AttackInstructions(transform, movePoint, dragonMovePointAreaSize[(int)(SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase)], DragonAIController.AttackType.Tackle, isMovingObject);
                dragonAI.attackActionCallback.AddListener(OnDragonActionFinished);

                if (OnActionStart != null)
                {
                    OnActionStart();
                }

                checkCallCancel = true;
                IsRunning = true;
            }
        }

        /// <summary>
        /// Returns true only when every check below passes. The first failing check makes the
        /// action unavailable for this frame.
        /// </summary>
        private bool IsEnableAction()
        {
            // The action is unavailable while the player rides the dragon or when no dragon is
            // present.
            if (SingletonMonoBehaviour<DragonStatus>.Instance.IsRide || SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon() == null)
            {
                return false;
            }

            // ドラゴンが疲れている
            if (SingletonMonoBehaviour<DragonStatus>.Instance.IsTired)
            {
                return false;
            }

            // ドラゴンがフィールドアクション実行中
            if (SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController().CurrentState == DragonAIController.State.FieldObjectAttack)
            {
                return false;
            }

            // ドラゴンが小さい
            if (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Baby)
            {
                return false;
            }

            // プレイヤーが地上にいない
            if (!eventAnimationHelper.IsGrounded)
            {
                return false;
            }

            // ターゲットとプレイヤーの高さの差がありすぎる
            Vector3 targetPosition = transform.position;
            // A target at y 2.0 and a player at y 0.8 differ by 1.2, which is over 1.0, so the
            // action is disabled.
            if (Mathf.Abs(targetPosition.y - eventAnimationHelper.Character.transform.position.y) > 1.0f)
            {
                return false;
            }

            return true;
        }

        // アニメーションクリップ 再生終了
        public void OnPlayerActionFinished(string clipName)
        {
            // Matches any clip whose name contains "@Call". Clips from other animations are
            // ignored.
            if (clipName.IndexOf(callAnimationName) >= 0)
            {
                eventAnimationHelper.EventEnd(false, true);

                checkCallCancel = false;
                IsRunning = false;
            }
        }

        public void OnDragonActionFinished()
        {
           // スプレー
            if (attackEffectPrefab)
            {
                // The attack effect is spawned at the dragon's head with no parent, so it stays
                // where the attack happened.
                GameObject.Instantiate(attackEffectPrefab, DragonHead.position, DragonHead.rotation);
            }

            // Reports the Body action to the dragon status before the break check runs.
            SingletonMonoBehaviour<DragonStatus>.Instance.ExecuteDragonAction(DragonStatus.StatusType.Body);

            if (OnActionFinished != null)
            {
                OnActionFinished();
            }

            // The break check runs as a coroutine because it may wait for the break effect.
            StartCoroutine(FieldActionEndEvent());

            // Removal is deferred to Update, because this method runs inside the attack callback.
            isRequestRemoveListener = true;
        }

        /// <summary>
        /// Records the removal before any destroy, so the condition is kept even when
        /// isDestroyOnFieldActionEnd is false. Subclasses can override this end handling.
        /// </summary>
        protected virtual void FieldActionEnd()
        {
            if (fieldObstacleCondition != null)
            {
                fieldObstacleCondition.IsRemoved = true;
            }

            if (isDestroyOnFieldActionEnd)
            {
                GameObject.Destroy(gameObject);
            }
        }

        protected virtual void CheckObstacleRemoved()
        {
            if (fieldObstacleCondition != null && fieldObstacleCondition.IsRemoved)
            {
                GameObject.Destroy(gameObject);
            }
        }

        IEnumerator FieldActionEndEvent()
        {
            if (isEndEventRunning)
            {
                yield break;
            }

            isEndEventRunning = true;

            // With durability 40, an ability of 45 breaks the object. With durability 50 nothing
            // changes, and the object can be called on again.
            bool isEnable = (durability <= SingletonMonoBehaviour<DragonStatus>.Instance.PhysicalAbility);
            if (isEnable)
            {
                if (breakEffectPrefab)
                {
                    GameObject.Instantiate(breakEffectPrefab, transform.position, transform.rotation);
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldBreak);

                    // The 0.2 second wait happens only when a break effect exists. Without one,
                    // FieldActionEnd runs in the same frame.
                    yield return new WaitForSeconds(0.2f);
                }
            
                FieldActionEnd();
            }

            isEndEventRunning = false;
        }

    }
}
