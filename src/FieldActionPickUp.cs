/*
 * Runs a pick-up interaction on a field object by handing item-specific work to one nested holder,
 * picked at Start from the spawner component on the same GameObject. Once the holder reports it is
 * initialized, the component may destroy itself, spawns its model prefabs, and sets up the first
 * display. Each frame, Update syncs enablement and display from the holder and checks several
 * gates. On the Action button it then starts the pick-up animation, opens a dragon-manure dialog,
 * or checks manure capacity. When the pick-up clip finishes, FieldActionEnd calls the holder's
 * DoAction, and its result decides whether the object is destroyed at once or after the model
 * reaches its Destroy animator state. The holders share this component's textReference, model
 * animators and effect prefabs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN
{
    /// <summary>
    /// The nested holder classes read private members such as modelAnimators through their owner
    /// reference, which works because they are nested in this class.
    /// </summary>
    public class FieldActionPickUp : FieldAction
    {
        /// <summary>
        /// Passed to ChangeAnimation in FieldActionStart and compared in OnFinished, so the same
        /// value drives both the start and the end of the action.
        /// </summary>
        [SerializeField] private string PickUpAnimName = "@PickUp";
        /// <summary>
        /// Starts true, so manure effects spawned by the food holder lose their SimpleSEPlayer
        /// component; UseDragonManureDialog sets it false on confirmation, and nothing in this
        /// class sets it back to true.
        /// </summary>
        private bool isRemoveDragonManureEffectSE = true;

        private static readonly string TextIdGuidePickUp = "Action03";
        private static readonly string TextIdGuideManure = "Action16";
        private static readonly string TextIdPickUpItem = "PickUpItem_Text";
        private static readonly string TextIdPickUpRecipeFragment = "PickUpRecipeFragment_Text";
        private static readonly string TextIdPickUpScalesFragment = "PickUpScalesFragment_Text";

        /// <summary>
        /// Hashed once and fired on the first model when the player's movement raises
        /// OnPickupItemShake.
        /// </summary>
        private static readonly int GetParamNameHash = Animator.StringToHash("GetTrigger");
        /// <summary>
        /// Hashed once; the food and recipe holders set it on every model from their empty state.
        /// </summary>
        private static readonly int EmptyParamNameHash = Animator.StringToHash("IsEmpty");

        /// <summary>
        /// DelayDestroy polls layer 0 each frame until the model's animator is in a state with this
        /// name, so the controller must reach such a state or the wait never ends.
        /// </summary>
        private static readonly string DestroyStateName = "Destroy";

        // ドラゴンの糞エフェクトY用オフセット
        private static readonly float manureEffectOffsetY = 0f;
        /// <summary>
        /// Used by the dragon manure and scales holders to raise their effect 0.12 units above the
        /// object; the food holder uses the zero offset instead.
        /// </summary>
        private static readonly float manurePointEffectOffsetY = 0.12f;

        /// <summary>
        /// Shared by all holders, which overwrite its TextID just before each lookup, so its TextID
        /// holds whichever ID was used last.
        /// </summary>
        [SerializeField] private LocalizedTextReference textReference;
        /// <summary>
        /// Each prefab is instantiated as a child at Initialize, but only the first one's Animator
        /// drives the shake trigger, collision toggling and delayed destruction.
        /// </summary>
        [SerializeField] private GameObject[] modelPrefabs;
        /// <summary>
        /// The food holder picks an element by manure count minus one; the dragon manure and scales
        /// holders always use element 0.
        /// </summary>
        [SerializeField] private GameObject[] manureEffectPrefabs;
        /// <summary>
        /// Spawned with no parent when the holder is empty after an action, so it is not removed
        /// along with this GameObject.
        /// </summary>
        [SerializeField] private GameObject eraseEffectPrefab;
        /// <summary>
        /// When set, removal waits for the model's Destroy animator state instead of happening in
        /// the same frame.
        /// </summary>
        [SerializeField] private bool useDelayDestroy;

        public LocalizedTextReference TextReference { get { return textReference; } }
        public GameObject[] ModelPrefabs { get { return modelPrefabs; } }
        public Animator[] ModelAnimators { get { return modelAnimators; } }
        public GameObject[] ManureEffectPrefabs { get { return manureEffectPrefabs; } }
        public FieldActionGuide FieldActionGuide { get { return fieldActionGuide; } }
        public AnimalConditionChecker AnimalConditionChecker { get { return animalConditionChecker; } }

        public bool UseDelayDestroy { get { return useDelayDestroy; } }
        public bool IsRemoveDragonManureEffectSE { get { return isRemoveDragonManureEffectSE; } }

        /// <summary>
        /// Set only at the end of Initialize; until then Update returns at once.
        /// </summary>
        private bool isInitialized = false;
        private SpawnerHolder spawnerHolder;
        private FieldActionManager fieldActionManager = null;
        private FieldActionGuide fieldActionGuide = null;

        private EventAnimationHelper eventAnimationHelper;
        /// <summary>
        /// Filled in the same order as modelPrefabs; an entry is null when its prefab has no
        /// Animator, and the array stays null when modelPrefabs is empty.
        /// </summary>
        private Animator[] modelAnimators;

        // どうぶつ舎の現状.
        private AnimalConditionChecker animalConditionChecker;

        // 遅延破棄完了待ちコルーチン
        private Coroutine delayCoroutine;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // The holder must exist before Initialize runs, because the coroutine's first wait
            // calls into it.
            spawnerHolder = CreateSpawnerHolder(this);

            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            // データ取得待ち.
            yield return new WaitUntil(() => { return spawnerHolder.IsInitialized(); });

            // データ取得結果によって起動時に終了する
            if (spawnerHolder.CheckDestroyAtStart())
            {
                // For the recipe and scales holders this happens when the fragment is already
                // unlocked; yield break skips all remaining setup, so helper, models and
                // isInitialized are never set.
                Destroy(gameObject);
                yield break;
            }

            // Found by the object name "FieldActionPoints" rather than through a serialized
            // reference.
            fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");
            fieldActionGuide = GetComponent<FieldActionGuide>();
            // May be null when no parent carries the component; the food holder then skips the
            // animal condition.
            animalConditionChecker = GetComponentInParent<AnimalConditionChecker>();

            eventAnimationHelper = new EventAnimationHelper();
            eventAnimationHelper.Setup();
            // Paired with the unsubscribe in OnDestroy, so the helper does not keep calling into a
            // destroyed component.
            eventAnimationHelper.OnAnimationFinished += OnFinished;

            // Models are placed at this object's pose and parented to it, so destroying this
            // GameObject removes them as well.
            if (!modelPrefabs.IsNullOrEmpty())
            {
                modelAnimators = new Animator[modelPrefabs.Length];
                for (int i = 0; i < modelPrefabs.Length; ++i)
                {
                    GameObject model = Instantiate(modelPrefabs[i], transform.position, transform.rotation, transform);
                    modelAnimators[i] = model.GetComponent<Animator>();
                }
            }

            // Runs after the models exist, because the food holder's FirstDisplay may deactivate
            // them.
            spawnerHolder.FirstDisplay();

            // Set last, so Update only reaches the holder and helper once every field above is
            // assigned.
            isInitialized = true;
        }

        private void OnDestroy()
        {
            // The helper is still null if the object was destroyed at start or before Initialize
            // reached its creation.
            if (eventAnimationHelper != null)
            {
                eventAnimationHelper.OnAnimationFinished -= OnFinished;
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // Skips all work while Initialize is still waiting for spawner data.
            if (!isInitialized)
            {
                return;
            }

            // 可否判定
            bool value = spawnerHolder.IsLocalEnable();
            // Writes the inherited property only when the value changes.
            if (IsLocalEnable != value) { IsLocalEnable = value; }

            // 表示
            if (spawnerHolder.IsChangedDisplay())
            {
                // Runs only on frames where the holder reports a flip; IsChangedDisplay stores the
                // new state itself, so each flip leads to one update.
                spawnerHolder.UpdateDisplay();
            }

            // アクティブチェック
            if (!IsActive)
            {
                return;
            }

            // Only the dragon manure holder's override is shown; it blocks the frame while a
            // dialog is open and on the frame its help tip is first fired.
            if (spawnerHolder.IsTipsTriggered())
            {
                return;
            }

            if (!eventAnimationHelper.IsGrounded)
            {
                return;
            }

            if (eventAnimationHelper.IsInTransition())
            {
                return;
            }

            // Any open standard dialog blocks input, including the manure dialogs opened below, so
            // one button press cannot open a second dialog.
            if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0)
            {
                return;
            }

            // イベント実行チェック
            if (!IsRunning)
            {
                // Uses this frame's enablement value, and only while no action is running.
                if (value && InputHelper.GetButtonDown(InputAlias.Action))
                {
                    // Checks manure use first, so an empty food spawner with manure available
                    // opens the use dialog. The type check compares the exact runtime type, and
                    // every other holder goes straight to the pick-up.
                    if (spawnerHolder.IsUseDragonManure())
                    {
                        // ドラゴンの糞の使用
                        UseDragonManureDialog();
                    }
                    else if (spawnerHolder.GetType().Equals(typeof(DragonManureSpawnerHolder)))
                    {
                        // ドラゴンの糞の取得確認
                        ConfimationDragonManure();
                    }
                    else
                    {
                        FieldActionStart();
                    }
                }
            }

            // アニメーション実行
            eventAnimationHelper.Update();
        }

        //--------------------------------------------------
        // アイテム取得アニメーション
        //--------------------------------------------------
        public void OnPickupItemShake()
        {
            // Raised through the player movement subscription made in FieldActionStart; only the
            // first model receives the trigger.
            if (!modelAnimators.IsNullOrEmpty())
            {
                Animator animator = modelAnimators[0];
                if (animator)
                {
                    animator.SetTrigger(GetParamNameHash);
                }
            }
        }

        /// <summary>
        /// アニメーション終了コールバック
        /// </summary>
        /// <param name="clipName"></param>
        public void OnFinished(string clipName)
        {
            // Callbacks for other clips are ignored, so only the pick-up clip ends the action.
            if (clipName == PickUpAnimName)
            {
                FieldActionEnd();
            }
        }

        /// <summary>
        /// アクションを開始
        /// </summary>
        private void FieldActionStart()
        {
            // Blocks new button presses in Update until FieldActionEnd clears it.
            IsRunning = true;

            eventAnimationHelper.EventStart();
            eventAnimationHelper.LookAtTarget(transform);
            eventAnimationHelper.ChangeAnimation(PickUpAnimName, true, false, false, true);

            // アイテム取得アニメーション
            var movement = eventAnimationHelper.CharacterMovement as PlayerCharacterMovement;
            if (movement)
            {
                // Removed again in FieldActionEnd, so repeated pick-ups do not stack handlers.
                movement.OnPickupItemShake += OnPickupItemShake;
            }
        }

        /// <summary>
        /// アクションを終了
        /// </summary>
        private void FieldActionEnd()
        {
            // DoAction runs when the animation ends, not when the button is pressed. Its result is
            // the removal decision: the recipe holder returns true, while the food, dragon manure
            // and scales holders return false, except that the food holder also returns true if it
            // was already empty.
            bool destroyable = spawnerHolder.DoAction();

            eventAnimationHelper.EventEnd(false, true);
            IsRunning = false;

            // Checked after DoAction, so it reflects the state after this pick-up; for example,
            // the last food item taken leaves the spawner empty and spawns the erase effect.
            if (spawnerHolder.IsEmpty())
            {
                if (eraseEffectPrefab)
                {
                    Instantiate(eraseEffectPrefab, transform.position, transform.rotation);
                }
            }

            if (destroyable)
            {
                if (useDelayDestroy)
                {
                    // Passing false makes DelayDestroy remove the whole GameObject once the
                    // Destroy state is reached.
                    StartDelayDestroy(false);
                }
                else
                {
                    // Unity defers Destroy until the end of the frame, so the unsubscribe below
                    // still runs.
                    Destroy(gameObject);
                }
            }

            // アイテム取得アニメーション
            var movement = eventAnimationHelper.CharacterMovement as PlayerCharacterMovement;
            if (movement)
            {
                movement.OnPickupItemShake -= OnPickupItemShake;
            }
        }


        /// <summary>
        /// スポーナーからプレースホルダーの作成
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static SpawnerHolder CreateSpawnerHolder(FieldActionPickUp owner)
        {
            // Holders are tried in a fixed order and the first spawner found wins. An object with
            // both a food and a recipe spawner gets the food holder, and the method returns null
            // when none of the four are present.
            SpawnerHolder spawner = FoodstuffSpawnerHolder.Create(owner);

            if (spawner == null)
            {
                spawner = RecipeFragmentSpawnerHolder.Create(owner);
            }

            if (spawner == null)
            {
                spawner = DragonManureSpawnerHolder.Create(owner);
            }

            if (spawner == null)
            {
                spawner = ScalesFragmentSpawnerHolder.Create(owner);
            }

            return spawner;
        }

        /// <summary>
        /// 遅延破棄開始
        /// </summary>
        /// <param name="deactive"></param>
        public void StartDelayDestroy(bool deactive)
        {
            // Collision and the navigation obstacle are switched off at once, so the model stops
            // blocking while its exit animation plays.
            EnableModelCollision(false);

            // Stops any earlier wait, so only one DelayDestroy coroutine runs at a time and the
            // latest deactive flag wins.
            if (delayCoroutine != null) { StopCoroutine(delayCoroutine); }
            delayCoroutine = StartCoroutine(DelayDestroy(deactive));
        }

        private IEnumerator DelayDestroy(bool deactive)
        {
            // Watches only the first model's animator.
            Animator animator = modelAnimators[0];

            // Destroyステートまで待つ
            while (true)
            {
                // Reads layer 0 each frame; yield return null waits one frame before checking
                // again.
                AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (stateInfo.IsName(DestroyStateName))
                {
                    break;
                }
                else
                {
                    yield return null;
                }
            }

            // With deactive, the object survives: collision is restored and only the model is
            // hidden, so a later refill can reactivate it. Otherwise the whole GameObject is
            // destroyed.
            if (deactive)
            {
                EnableModelCollision(true);
                animator.gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// モデルのコリジョンを有効無効化する
        /// </summary>
        /// <param name="enable"></param>
        private void EnableModelCollision(bool enable)
        {
            // Acts on the first model only; each component is optional and is skipped when absent.
            Animator modelAnimator = modelAnimators[0];

            NavMeshObstacle navMeshObstacle = modelAnimator.GetComponent<NavMeshObstacle>();
            if (navMeshObstacle != null)
            {
                navMeshObstacle.enabled = enable;
            }

            Collider modelCollider = modelAnimator.GetComponent<Collider>();
            if (modelCollider != null)
            {
                modelCollider.enabled = enable;
            }
        }

        /// <summary>
        /// ドラゴンの糞ダイアログ表示
        /// </summary>
        private void UseDragonManureDialog()
        {
            // Whatever button is chosen, the game is resumed; only a value of 0 goes on to start
            // the pick-up action.
            System.Action<int> onEnter = value =>
            {
                SingletonMonoBehaviour<PauseManager>.Instance.Resume();

                if (value == 0)
                {
                    // Cleared before the action starts, so manure effects spawned from now on keep
                    // their SimpleSEPlayer.
                    isRemoveDragonManureEffectSE = false;

                    FieldActionStart();
                }
            };

            // Pauses before the dialog opens; the callback above resumes.
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();
            CreateUseDragonManureDialog(textReference, onEnter);
        }

        /// <summary>
        /// ドラゴンの糞取得ダイアログ表示
        /// </summary>
        private void ConfimationDragonManure()
        {
            // Below the limit the pick-up starts directly; at or above it only a message dialog is
            // shown, for example a count of 3 with a max of 3 shows the dialog.
            int count = SingletonMonoBehaviour<ItemInventory>.Instance.DragonManure.Count;
            int max = SingletonMonoBehaviour<ItemInventory>.Instance.ItemDragonManureMax;

            if (count < max)
            {
                FieldActionStart();
            }
            else
            {
                // This callback only resumes, so closing the limit dialog never starts a pick-up.
                var onEnter = new System.Action<int>(value =>
                {
                    SingletonMonoBehaviour<PauseManager>.Instance.Resume();
                });

                // メッセージ
                var reference = new LocalizedTextReference();
                // A fresh reference is used here, so the shared textReference's TextID is left
                // untouched; only its path is copied.
                reference.TextPath = textReference.TextPath;
                reference.TextID = "DragonManure_LimitMessage";
                var message = LocalizedTextRepository.Find(reference);

                // ドラゴンの糞を使用しますか
                reference.TextID = "DragonManure_Confirmation";
                var useText = LocalizedTextRepository.Find(reference);

                var element = new DialogueElement();
                element.MessageText = message;
                element.AddDialogueButton(useText);
                element.SetOnEnterCallback(onEnter);

                SingletonMonoBehaviour<PauseManager>.Instance.Pause();
                // Paused first; the callback above resumes once the dialog's button is used.
                SingletonMonoBehaviour<DialogueManager>.Instance.CreateSingleMsgDialog(element, DialogueManager.Timing.NoWait);
            }
        }

        /// <summary>
        /// 食材スポナー用プレースホルダー
        /// </summary>
        private class FoodstuffSpawnerHolder : SpawnerHolder
        {
            private FieldActionPickUp owner;
            private FoodstuffSpawner spawner;

            /// <summary>
            /// A value of -1 means no manure effect is shown, so any real index differs and makes
            /// ShowDragonManureEffect spawn one.
            /// </summary>
            private int currentManureIndex = -1;
            /// <summary>
            /// Starts false, so a spawner that is empty at start reports a change on the first
            /// check.
            /// </summary>
            private bool isEmptyOld = false;

            // 表示用
            private GameObject manureEffect;

            public FoodstuffSpawnerHolder(FieldActionPickUp owner, FoodstuffSpawner spawner)
            {
                this.owner = owner;
                this.spawner = spawner;
            }

            public static FoodstuffSpawnerHolder Create(FieldActionPickUp owner)
            {
                FoodstuffSpawner spawner = owner.GetComponent<FoodstuffSpawner>();
                if (spawner != null)
                {
                    return new FoodstuffSpawnerHolder(owner, spawner);
                }
                else
                {
                    return null;
                }
            }

            public override bool IsInitialized()
            {
                return spawner.IsInitialized();
            }

            /// <summary>
            /// アクションの可否
            /// </summary>
            /// <returns></returns>
            public override bool IsLocalEnable()
            {
                // 空でなければ使用可能。
                // 空だったらドラゴンの糞が使用可能か
                return (!this.IsEmpty() || spawner.AvailableDragonManure());
            }

            /// <summary>
            /// アイテムが空か
            /// </summary>
            /// <returns></returns>
            public override bool IsEmpty()
            {
                // 飼育種別ごとの条件
                AnimalConditionChecker checker = owner.AnimalConditionChecker;
                // When a checker exists and rejects spawning, the spawner counts as empty whatever
                // food it holds; with no checker only the spawner decides.
                if (checker && !checker.AvailableSpawnFoodstuff())
                {
                    return true;
                }

                return spawner.IsEmptyFoodstuffs();
            }

            /// <summary>
            /// アイテムを追加
            /// </summary>
            /// <returns></returns>
            public override bool DoAction()
            {
                // The branch is evaluated again when the animation ends, separately from the check
                // in Update that chose the dialog.
                if (IsUseDragonManure())
                {
                    return this.UseDragonManure();
                }
                else
                {
                    return this.PickUpFoodstuff();
                }
            }

            /// <summary>
            /// スポーナーの表示が変更されているかどうかの確認
            /// </summary>
            /// <returns></returns>
            public override bool IsChangedDisplay()
            {
                // Besides reporting a flip, this updates the stored state and, on becoming empty,
                // removes the manure effect and resets the index so a later ShowDragonManureEffect
                // spawns a fresh one.
                bool value = this.IsEmpty();

                if (isEmptyOld != value)
                {
                    //変更があれば保持してtrueを返す
                    isEmptyOld = value;

                    if (value)
                    {
                        HideDragonManureEffect();
                        currentManureIndex = -1;
                    }

                    return true;
                }
                return false;
            }

            /// <summary>
            /// 起動時の表示設定
            /// </summary>
            public override void FirstDisplay()
            {
                // Short-circuit order matters: IsChangedDisplay runs only when delayed destruction
                // is used and the spawner is empty. It then stores true, so the first Update sees
                // no change while the models start hidden.
                if (owner.UseDelayDestroy && IsEmpty() && IsChangedDisplay() && !owner.modelAnimators.IsNullOrEmpty())
                {
                    foreach (var anim in owner.modelAnimators)
                    {
                        if (anim == null)
                        {
                            continue;
                        }

                        anim.gameObject.SetActive(false);
                    }
                }

                // Called on every start, whether or not the models were hidden.
                this.ShowDragonManureEffect();
            }

            /// <summary>
            /// モデルの表示
            /// </summary>
            public override void UpdateDisplay()
            {
                bool isEmpty = this.IsEmpty();

                if (!owner.modelAnimators.IsNullOrEmpty())
                {
                    foreach (Animator animator in owner.modelAnimators)
                    {
                        if (animator == null)
                        {
                            continue;
                        }

                        // 条件変化したら動作開始。
                        if (owner.UseDelayDestroy && !isEmpty)
                        {
                            // Under delayed destruction, a refill reactivates models hidden by
                            // FirstDisplay or by DelayDestroy with deactive set.
                            animator.gameObject.SetActive(true);
                        }

                        // Every model gets the empty flag, so its animator can switch between its
                        // full and empty states.
                        animator.SetBool(EmptyParamNameHash, isEmpty);

                        // 遅延破棄
                        if (owner.UseDelayDestroy)
                        {
                            if (isEmpty)
                            {
                                // Dynamically spawned objects are removed entirely, while fixed
                                // ones only hide their model. The call repeats for each animator,
                                // and each call restarts the same coroutine on the first model.
                                bool deactive = !spawner.IsDynamicSpawn;
                                owner.StartDelayDestroy(deactive);
                            }
                        }
                    }
                }

                // 　地面に落ちているスポーナーだったらエフェクトとガイドを出す
                string guideString = !isEmpty ? TextIdGuidePickUp : TextIdGuideManure;
                // A spawner with food shows the pick-up guide; an empty one shows the manure
                // guide.
                owner.FieldActionGuide.ChangeGuide(guideString);

                this.ShowDragonManureEffect();
            }

            /// <summary>
            /// ドラゴンの糞を使用するかどうか
            /// </summary>
            /// <returns></returns>
            public override bool IsUseDragonManure()
            {
                // True only when no food can be picked and the spawner can accept manure.
                return IsEmpty() && spawner.AvailableDragonManure();
            }

            private bool PickUpFoodstuff()
            {
                if (this.IsEmpty())
                {
                    // 起こる予定はないが念のためチェック。
                    UnityEngine.Debug.LogErrorFormat("{0}: Foodstuff is empty.", owner.name);
                    // Returning true here makes FieldActionEnd treat the object as removable.
                    return true;
                }

                ItemDataFoodstuff itemData = spawner.AddItemData();

                // アクションログへ表示
                owner.TextReference.TextID = TextIdPickUpItem;
                string text = LocalizedTextRepository.Find(owner.TextReference);

                string message = string.Format(text, itemData.ProducedFoodstuff.GetLocalizedName());
                Sprite sprite = itemData.ProducedFoodstuff.Foodstuff.icon;
                SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(message, sprite);

                // アイテムを拾ったSE
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldGet);

                // Records the new empty state before updating, so the next Update sees no flip and
                // does not run UpdateDisplay again; it also clears the manure effect if the last
                // item was taken.
                this.IsChangedDisplay();
                UpdateDisplay();

                // Returning false keeps the object; removal for food spawners goes through
                // UpdateDisplay's delayed-destroy path instead.
                return false;
            }

            private bool UseDragonManure()
            {
                spawner.UseDragonManure();

                // Same refresh order as a pick-up, so the display reflects the spawner right after
                // manure is used.
                this.IsChangedDisplay();
                this.UpdateDisplay();

                return false;
            }

            private void ShowDragonManureEffect()
            {
                GameObject[] manureEffectPrefabs = owner.ManureEffectPrefabs;
                if (manureEffectPrefabs.IsNullOrEmpty())
                {
                    return;
                }

                // Falls back to the display count when the real count is below 1; if both are
                // below 1, nothing changes.
                int count = spawner.DragonManureCount();
                if (count < 1)
                {
                    // デバッグ用として表示回数から取る
                    int value = spawner.DragonManureCountForDisplay();
                    if (value < 1)
                    {
                        return;
                    }

                    count = value;
                }

                // For example, a count of 2 selects prefab 1. A count beyond the array length, or
                // a null entry, leaves any current effect in place.
                int manureIndex = count - 1;
                // Comparing with currentManureIndex stops the same effect from being re-created on
                // every display update.
                if (manureIndex < manureEffectPrefabs.Length && manureEffectPrefabs[manureIndex] && currentManureIndex != manureIndex)
                {
                    HideDragonManureEffect();

                    // 表示切り替え
                    currentManureIndex = manureIndex;
                    Vector3 effectPosition = owner.transform.position;
                    effectPosition.y += manureEffectOffsetY;
                    Quaternion effectRotation = owner.transform.rotation;
                    manureEffect = Instantiate(manureEffectPrefabs[manureIndex], effectPosition, effectRotation, owner.transform);

                    // エフェクト側のSE再生を停止
                    if (owner.IsRemoveDragonManureEffectSE)
                    {
                        // Removes only the sound component; the effect object itself stays.
                        Destroy(manureEffect.GetComponent<SimpleSEPlayer>());
                    }
                }
            }

            private void HideDragonManureEffect()
            {
                if (manureEffect)
                {
                    // The reference is cleared so the next Show does not treat a destroyed object
                    // as still present.
                    Object.Destroy(manureEffect);
                    manureEffect = null;
                }
            }
        }

        /// <summary>
        /// レシピのかけらスポーン用プレースホルダー
        /// </summary>
        private class RecipeFragmentSpawnerHolder : SpawnerHolder
        {
            private FieldActionPickUp owner;
            private RecipeFragmentSpawner spawner;

            public RecipeFragmentSpawnerHolder(FieldActionPickUp owner, RecipeFragmentSpawner spawner)
            {
                this.owner = owner;
                this.spawner = spawner;
            }

            public static RecipeFragmentSpawnerHolder Create(FieldActionPickUp owner)
            {
                RecipeFragmentSpawner spawner = owner.GetComponent<RecipeFragmentSpawner>();
                if (spawner != null)
                {
                    return new RecipeFragmentSpawnerHolder(owner, spawner);
                }
                else
                {
                    return null;
                }
            }

            public override bool IsInitialized()
            {
                return spawner.IsInitialized();
            }

            public override bool CheckDestroyAtStart()
            {
                // An unlocked fragment makes Initialize destroy the object before any setup.
                return spawner.IsFragmentUnlocked();
            }

            /// <summary>
            /// アクションの可否
            /// </summary>
            /// <returns></returns>
            public override bool IsLocalEnable()
            {
                // 既に獲得済みなら不可能にする。
                return !spawner.IsFragmentUnlocked();
            }

            /// <summary>
            /// 獲得済みかどうか
            /// </summary>
            /// <returns></returns>
            public override bool IsEmpty()
            {
                // The fragment spawner is empty exactly when its fragment is unlocked, the same
                // test used for enablement.
                return spawner.IsFragmentUnlocked();
            }

            /// <summary>
            /// かけらフラグを解放
            /// </summary>
            /// <returns></returns>
            public override bool DoAction()
            {
                // Unlocked before the checks below, so AllFragmentUnlocked counts this fragment.
                spawner.FragmentUnlocked();

                // アクションログへ表示
                owner.TextReference.TextID = TextIdPickUpRecipeFragment;
                string text = LocalizedTextRepository.Find(owner.TextReference);

                // The shown number is FragmentNo plus one, so fragment 0 reads as 1, while the
                // icon lookup uses the unshifted value.
                string message = string.Format(text, spawner.RecipeName, spawner.FragmentNo + 1);
                ActionLogSprite actionLogSprite = SingletonMonoBehaviour<ActionLogWindow>.Instance.ActionLogSprite;
                Sprite sprite = actionLogSprite.GetPieceIcon(spawner.FragmentNo);
                SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(message, sprite);

                // レシピチェック可能通知
                bool test = spawner.AllFragmentUnlocked();
                if (test)
                {
                    SingletonMonoBehaviour<MenuCommonDialog>.Instance.NotificationRecipeFragmentFilled();
                }

                // アイテムを拾ったSE
                var type = (test == false) ? SEPlayer.Key.kFieldRecipePiece : SEPlayer.Key.kFieldRecipeAll;
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, type);

                this.UpdateDisplay();

                // Returning true makes FieldActionEnd remove the object, either at once or after
                // the Destroy state.
                return true;
            }

            /// <summary>
            /// モデルの表示
            /// </summary>
            public override void UpdateDisplay()
            {
                if (!owner.modelAnimators.IsNullOrEmpty())
                {
                    foreach (Animator animator in owner.modelAnimators)
                    {
                        if (animator == null)
                        {
                            continue;
                        }

                        // Always sets the empty flag, since this is only called once the fragment
                        // is taken.
                        animator.SetBool(EmptyParamNameHash, true);
                    }
                }
            }
        }

        /// <summary>
        /// ドラゴンの糞スポーン用プレースホルダー
        /// </summary>
        private class DragonManureSpawnerHolder : SpawnerHolder
        {
            private FieldActionPickUp owner;
            private DragonManureSpawner spawner;

            /// <summary>
            /// Starts false, so a spawner already empty at start reports a change on the first
            /// Update and hides its effect.
            /// </summary>
            private bool isEmptyOld = false;
            /// <summary>
            /// Limits the help tip to one trigger per holder instance.
            /// </summary>
            private bool isOnTriggered = false;

            // 表示用
            private GameObject manureEffect;

            public DragonManureSpawnerHolder(FieldActionPickUp owner, DragonManureSpawner spawner)
            {
                this.owner = owner;
                this.spawner = spawner;
            }

            public static DragonManureSpawnerHolder Create(FieldActionPickUp owner)
            {
                DragonManureSpawner spawner = owner.GetComponent<DragonManureSpawner>();
                if (spawner != null)
                {
                    return new DragonManureSpawnerHolder(owner, spawner);
                }
                else
                {
                    return null;
                }
            }

            public override bool IsInitialized()
            {
                return spawner.IsInitialized();
            }

            /// <summary>
            /// アクションの可否
            /// </summary>
            /// <returns></returns>
            public override bool IsLocalEnable()
            {
                return !spawner.IsEmptyDragonManure();
            }

            /// <summary>
            /// アイテムが空か
            /// </summary>
            /// <returns></returns>
            public override bool IsEmpty()
            {
                return spawner.IsEmptyDragonManure();
            }

            /// <summary>
            /// アイテムを追加
            /// </summary>
            /// <returns></returns>
            public override bool DoAction()
            {
                // The log line takes the manure item's localized name and the manure icon.
                ItemDataDragonManure itemData = spawner.AddItemData();

                // アクションログへ表示
                owner.TextReference.TextID = TextIdPickUpItem;
                string text = LocalizedTextRepository.Find(owner.TextReference);

                string message = string.Format(text, itemData.GetLocalizedName());
                ActionLogSprite actionLogSprite = SingletonMonoBehaviour<ActionLogWindow>.Instance.ActionLogSprite;
                Sprite sprite = actionLogSprite.ManureIcon;
                SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(message, sprite);

                // アイテムを拾ったSE
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldGet);

                this.UpdateDisplay();

                // Returning false keeps the object; once empty, UpdateDisplay only hides the
                // effect.
                return false;
            }

            /// <summary>
            /// スポーナーの表示が変更されているかどうかの確認
            /// </summary>
            /// <returns></returns>
            public override bool IsChangedDisplay()
            {
                bool value = this.IsEmpty();

                if (isEmptyOld != value)
                {
                    //変更があれば保持してtrueを返す
                    isEmptyOld = value;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// 起動時の表示設定
            /// </summary>
            public override void FirstDisplay()
            {
                // Creates the effect at start, so it exists before the first display change.
                this.UpdateDisplay();
            }

            /// <summary>
            /// モデルの表示
            /// </summary>
            public override void UpdateDisplay()
            {
                bool isEmpty = this.IsEmpty();

                // The effect is created once, from element 0 and raised by the point offset, and
                // is only toggled afterwards.
                if (manureEffect == null)
                {
                    GameObject[] manureEffectPrefabs = owner.ManureEffectPrefabs;
                    Vector3 effectPosition = owner.transform.position;
                    effectPosition.y += manurePointEffectOffsetY;
                    Quaternion effectRotation = owner.transform.rotation;
                    manureEffect = Instantiate(manureEffectPrefabs[0], effectPosition, effectRotation, owner.transform);
                }

                // Visible while manure remains and hidden once the spawner is empty.
                manureEffect.SetActive(!isEmpty);
            }

            /// <summary>
            /// 情報窓の自動表示が何か起こっているかどうか
            /// </summary>
            /// <returns></returns>
            public override bool IsTipsTriggered()
            {
                // ダイアログが表示されているなら抜ける
                if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0)
                {
                    // Returns true without setting the flag, so the tip waits until the dialog
                    // closes.
                    return true;
                }

                // 表示済みなら抜ける
                if (isOnTriggered)
                {
                    // Returning false lets Update continue once the tip has fired.
                    return false;
                }

                SingletonMonoBehaviour<HelpTipsManager>.Instance.OnTrigger(HelpTips.TriggerType.DragonManure, DialogueManager.Timing.NoWait);
                isOnTriggered = true;

                // The frame that fires the tip returns true, so Update skips input on that frame.
                return true;
            }
        }

        /// <summary>
        /// 鱗のかけらスポーン用プレースホルダー
        /// </summary>
        private class ScalesFragmentSpawnerHolder : SpawnerHolder
        {
            private FieldActionPickUp owner;
            private ScalesFragmentSpawner spawner;

            /// <summary>
            /// Starts true, unlike the other holders. A still-locked fragment therefore reports a
            /// change on the first Update, which runs UpdateDisplay and creates the effect.
            /// </summary>
            private bool isEmptyOld = true;

            // 表示用
            private GameObject manureEffect;

            public ScalesFragmentSpawnerHolder(FieldActionPickUp owner, ScalesFragmentSpawner spawner)
            {
                this.owner = owner;
                this.spawner = spawner;
            }

            public static ScalesFragmentSpawnerHolder Create(FieldActionPickUp owner)
            {
                ScalesFragmentSpawner spawner = owner.GetComponent<ScalesFragmentSpawner>();
                if (spawner != null)
                {
                    return new ScalesFragmentSpawnerHolder(owner, spawner);
                }
                else
                {
                    return null;
                }
            }

            public override bool IsInitialized()
            {
                return spawner.IsInitialized();
            }

            public override bool CheckDestroyAtStart()
            {
                // An unlocked fragment makes Initialize destroy the object before any setup.
                return spawner.IsFragmentUnlocked();
            }

            /// <summary>
            /// アクションの可否
            /// </summary>
            /// <returns></returns>
            public override bool IsLocalEnable()
            {
                // 既に獲得済みなら不可能にする。
                return !spawner.IsFragmentUnlocked();
            }

            /// <summary>
            /// 獲得済みかどうか
            /// </summary>
            /// <returns></returns>
            public override bool IsEmpty()
            {
                return spawner.IsFragmentUnlocked();
            }

            /// <summary>
            /// かけらフラグを解放
            /// </summary>
            /// <returns></returns>
            public override bool DoAction()
            {
                // Unlocked before logging; the text gets the localized name and FragmentNo plus
                // one, so 0 shows as 1.
                spawner.FragmentUnlocked();

                // アクションログへ表示
                owner.TextReference.TextID = TextIdPickUpScalesFragment;
                string text = LocalizedTextRepository.Find(owner.TextReference);

                string message = string.Format(text, spawner.LocalizedName, spawner.FragmentNo + 1);
                ActionLogSprite actionLogSprite = SingletonMonoBehaviour<ActionLogWindow>.Instance.ActionLogSprite;
                Sprite sprite = actionLogSprite.ScalesFragmentIcon;
                SingletonMonoBehaviour<ActionLogWindow>.Instance.AddLog(message, sprite);

                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldGet);

                this.UpdateDisplay();

                // Returning false keeps the object; the unlocked state then hides the effect
                // through UpdateDisplay.
                return false;
            }

            /// <summary>
            /// スポーナーの表示が変更されているかどうかの確認
            /// </summary>
            /// <returns></returns>
            public override bool IsChangedDisplay()
            {
                // Reads the unlock flag directly, the same value IsEmpty returns.
                bool value = spawner.IsFragmentUnlocked();

                if (isEmptyOld != value)
                {
                    //変更があれば保持してtrueを返す
                    isEmptyOld = value;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// モデルの表示
            /// </summary>
            public override void UpdateDisplay()
            {
                bool isEmpty = spawner.IsFragmentUnlocked();

                // Created once, from element 0 of the effect prefabs and raised by the point
                // offset; later calls only toggle it.
                if ((manureEffect == null))
                {
                    GameObject[] manureEffectPrefabs = owner.ManureEffectPrefabs;
                    Vector3 effectPosition = owner.transform.position;
                    effectPosition.y += manurePointEffectOffsetY;
                    Quaternion effectRotation = owner.transform.rotation;
                    manureEffect = Instantiate(manureEffectPrefabs[0], effectPosition, effectRotation, owner.transform);
                }

                // Visible while the fragment is still locked and hidden once it has been taken.
                manureEffect.SetActive(!isEmpty);
            }
        }
    }
}
