/*
 * Lets the player send a small dragon through a hole to fetch a drop item. Setup waits in a
 * coroutine until game-start loading finishes, then reads the spawn point's drop-item condition
 * and creates the marker particle and the event helper. Each frame Update shows the marker while
 * the dragon is free, small enough, and fruit remains. On the Action button it starts the player's
 * call animation and gives the dragon a search instruction. When the dragon's bite callback fires,
 * an item is spawned and handed to the dragon to bite, and the fruit is recorded as picked. This
 * object itself stays.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
    public class FieldActionDragonCreepThroughHole : FieldAction
    {
        // アニメーションクリップ
        private const string callAnimationName = "@Call";

        [SerializeField]
        private GameObject modelMarkPrefab = null;

        [SerializeField]
        private GameObject dragonMovePoint = null;

        /// <summary>
        /// A single move-area size used for every phase, unlike the per-phase tables in the attack
        /// actions.
        /// </summary>
        [SerializeField]
        private float dragonMovePointAreaSize = 0.0f;

        [SerializeField]
        private float dragonFindDistance = 4.0f;

        /// <summary>
        /// The item prefab spawned for the dragon. It is replaced by the param's GenerateObject
        /// when that is set.
        /// </summary>
        [SerializeField]
        private GameObject generateObject;

        private EventAnimationHelper eventAnimationHelper = null;
        private bool checkCallCancel = false;
        private ParticleSystem modelMarkParticle = null;
        /// <summary>
        /// Null when the param has no spawn point. In that case no item is ever spawned.
        /// </summary>
        private FieldDropItemCondition fieldDropItemCondition = null;
        private FieldActionManager fieldActionManager = null;
        /// <summary>
        /// Set by the bite callback, so that the listener is removed on the next Update instead of
        /// inside the callback being invoked.
        /// </summary>
        private bool isRequestRemoveListener = false;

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

        protected virtual void Start()
        {
            // Setup runs as a coroutine because the condition repository is read only after
            // loading ends.
            StartCoroutine(StartFieldAction());
        }

        IEnumerator StartFieldAction()
        {
            // Polls once per frame until the game-start instantiator stops loading.
            while (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading)
            {
                yield return null;
            }

            // FieldDropItemParam must be on the same object.
            FieldDropItemParam param = GetComponent<FieldDropItemParam>();
            if (param.SpawnPoint)
            {
                fieldDropItemCondition = SingletonMonoBehaviour<FieldDropItemConditionRepository>.Instance.GetCondition(param.SpawnPoint);
            }

            if (param.GenerateObject)
            {
                generateObject = param.GenerateObject;
            }

            if (modelMarkPrefab)
            {
                GameObject modelMark = GameObject.Instantiate(modelMarkPrefab, transform.position, transform.rotation, transform);
                modelMarkParticle = modelMark.GetComponent<ParticleSystem>();
            }

            eventAnimationHelper = new EventAnimationHelper();
            eventAnimationHelper.Setup();
            eventAnimationHelper.OnAnimationFinished += OnPlayerActionFinished;

            fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");

            // 実の有無によるマークの有無
            if (fieldDropItemCondition != null && fieldDropItemCondition.IsEmptyFruitsForDragon())
            {
                SetModelMark(false);
            }
        }

        void OnDestroy()
        {
            if (checkCallCancel)
            {
                eventAnimationHelper.EventEnd(false, true);
            }

            if (eventAnimationHelper != null)
            {
                eventAnimationHelper.OnAnimationFinished -= OnPlayerActionFinished;
            }

            DragonStatus dragonStatus = SingletonMonoBehaviour<DragonStatus>.Instance;
            if (dragonStatus != null)
            {
                DragonAIController dragonAI = dragonStatus.GetCurrentDragonAIController();
                if (dragonAI != null)
                {
                    // Detaches from the bite callback, so a later bite does not call back into a
                    // destroyed object.
                    dragonAI.biteActionCallback.RemoveListener(OnDragonActionFinished);
                }
            }
        }

        protected virtual void Update()
        {
            DragonAIController dragonAI = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
            // Without a dragon AI the action is reported unavailable and nothing else runs this
            // frame.
            if (dragonAI == null)
            {
                IsLocalEnable = false;
                return;
            }

            if (isRequestRemoveListener)
            {
                // Performs the listener removal that OnDragonActionFinished requested.
                dragonAI.biteActionCallback.RemoveListener(OnDragonActionFinished);
                isRequestRemoveListener = false;
            }

            eventAnimationHelper.Update();

            // 実行中は処理しない
            if (IsRunning)
            {
                // The run is dropped once the AI is disabled or leaves the FieldObjectSearch
                // state.
                if ((dragonAI.enabled == false) ||
                      (dragonAI.CurrentState != DragonAIController.State.FieldObjectSearch))
                {
                    dragonAI.biteActionCallback.RemoveListener(OnDragonActionFinished);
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

            if (InputHelper.GetButtonDown(InputAlias.Action))
            {
                eventAnimationHelper.EventStart();

                // ドラゴンの方を向く
                eventAnimationHelper.LookAtTarget(dragonAI.transform);

                // アニメーション
                eventAnimationHelper.ChangeAnimation(callAnimationName, false, true, true, true);

                Vector3 movePoint = dragonMovePoint.transform.position - transform.position;
                // The move point is an offset from this object. The dragon reports back through
                // biteActionCallback, not through the attack callback.
                dragonAI.SearchInstructions(transform, movePoint, dragonMovePointAreaSize);
                dragonAI.biteActionCallback.AddListener(OnDragonActionFinished);

                IsRunning = true;
                checkCallCancel = true;
            }
        }

        /// <summary>
        /// Returns true only when every check below passes, in order. The first failure makes the
        /// action unavailable.
        /// </summary>
        private bool IsEnableAction()
        {
            if (SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon() == null)
            {
                return false;
            }

            // ドラゴンが疲れている
            if (SingletonMonoBehaviour<DragonStatus>.Instance.IsTired)
            {
                return false;
            }

            // ドラゴンが作業中
            DragonAIController dragonAI = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
            if (dragonAI == null)
            {
                return false;
            }

            if (dragonAI.CurrentState == DragonAIController.State.FieldObjectSearch)
            {
                return false;
            }

            // ドラゴンがさくらんぼ食い途中
            if (dragonAI.IsBiting)
            {
                return false;
            }

            // ドラゴンが大きすぎる
            if ((SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase != DragonStatus.DragonPhase.Baby) &&
                (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase != DragonStatus.DragonPhase.Boy))
            {
                return false;
            }

            // プレイヤーが地上にいない
            if (!eventAnimationHelper.IsGrounded)
            {
                return false;
            }

            // When no fruit is left there is nothing to fetch, so the action is unavailable.
            if (fieldDropItemCondition != null && fieldDropItemCondition.IsEmptyFruitsForDragon())
            {
                return false;
            }

            return true;
        }

        // アニメーションクリップ 再生終了
        public void OnPlayerActionFinished(string clipName)
        {
            // Matches any clip whose name contains "@Call", then closes the event and clears the
            // running flag.
            if (clipName.IndexOf(callAnimationName) >= 0)
            {
                eventAnimationHelper.EventEnd(false, true);

                checkCallCancel = false;
                IsRunning = false;
            }
        }

        public void OnDragonActionFinished()
        {
            // 実体化
            DragonAIController dragonAI = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
            // An item is spawned only when a condition exists, fruit remains and a prefab is set.
            // Otherwise only the listener removal is requested.
            if (fieldDropItemCondition != null && fieldDropItemCondition.IsEmptyFruitsForDragon() == false && generateObject)
            {
                Vector3 position = transform.position;
                GameObject item = GameObject.Instantiate(generateObject, position, transform.rotation);

                FoodstuffSpawner spawner = item.GetComponent<FoodstuffSpawner>();
                // The spawner receives the condition's spawn point and the dragon status's
                // extended days.
                spawner.SpawnPoint = fieldDropItemCondition.SpawnPoint.spawnPoint;
                spawner.ExtendedDays = SingletonMonoBehaviour<DragonStatus>.Instance.GetDropItemExtendedDays();


                // The pick is recorded before the bite, so IsEnableAction sees the reduced fruit
                // on later frames.
                fieldDropItemCondition.PickFruitsForDragon();

                dragonAI.Bite(item);
            }

            // Removal is deferred to Update, because this method runs inside the bite callback.
            isRequestRemoveListener = true;
        }

    }
}
