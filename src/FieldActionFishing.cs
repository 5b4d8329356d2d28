/*
 * Runs a fishing spot. Once its spawner is ready, it spawns a float and a fish model under itself
 * and drives a state machine from Update and from the animation-finished event. Pressing Action in
 * Wait either casts (Start, PreIdle, Idle) or, when the spot is empty but dragon manure is
 * available, asks in a paused dialog and refills the spawner. In Idle, game time drives a timed
 * lottery that may open a short hit window. Action then raises the rod and Jump cancels; both
 * return to Wait through Result. The nested holder keeps the fish, audio, guide text and manure
 * effect matched to the spawner's stock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 釣りフィールドアクション.
    /// </summary>
    public class FieldActionFishing : FieldAction
    {
        /// <summary>
        /// These clip names are compared with the clipName passed to OnAnimationFinished to advance
        /// the state machine, so they must match the character's clip names exactly.
        /// </summary>
        private static readonly string FishingStartAnimName = "@FishingStart";
        private static readonly string FishingLoopAnimName = "@FishingLoop";
        private static readonly string FishingRaiseAnimName = "@FishingRaise";
        /// <summary>
        /// Played on entering both Cancel and Result to return the character to its idle pose.
        /// </summary>
        private static readonly string FishingEndAnimName = "@Idle01";
        private static readonly string PickUpAnimName = "@PickUp";

        // フィールドアクション時の置き換えテキスト
        private static readonly string TextIdGuideFishing = "Action11";
        /// <summary>
        /// Used by FoodstuffSpawnerHolder.UpdateDisplay: the Manure text while the spawner has no
        /// foodstuffs, the Fishing text otherwise.
        /// </summary>
        private static readonly string TextIdGuideManure = "Action16";

        // 釣りの結果.
        private enum Result : int
        {
            /// <summary>
            /// Set on input in Idle: Success only when Action is pressed inside the hit window,
            /// Failure otherwise, and Cancel on Jump. It picks the raise splash and whether Result
            /// grants an item.
            /// </summary>
            Cancel
            , Success
            , Failure
        }

        /// <summary>
        /// Normal flow is Wait, Start, PreIdle, Idle, then Raise or Cancel, then Result and back to
        /// Wait. UseDragonManure is a side branch that returns straight to Wait.
        /// </summary>
        private enum State : int
        {
            // 待機.
            Wait
            // ドラゴンフンを使用.
            , UseDragonManure
            // 投下開始.
            , Start
            // 投下開始後の待機.
            , PreIdle
            // 投下待機.
            , Idle
            // 回収開始.
            , Raise
            // 途中キャンセル（釣えず）
            , Cancel
            // 結果表示.
            , Result
        }

        // 当たる抽選に使用するゲーム時間(分).
        [SerializeField]
        [Range(0, 60)]
        private int chanceGameMinutes = 2;

        // 当たる確率.
        [SerializeField]
        [Range(0, 100)]
        private int chanceRate = 75;

        // 当たる確率時にIdleからRaiseへすぐに遷移しないように猶予として設定する.
        [SerializeField]
        private float waitChangeIdle = 0.75f;

        // 結果表示への猶予時間.
        [SerializeField]
        private float waitChangeResult = 0.1f;

        /// <summary>
        /// Real-time seconds between entering Raise and spawning the splash effect in
        /// RaiseSplashEffect.
        /// </summary>
        [SerializeField]
        private float waitSplashEffect = 0.5f;

        [SerializeField]
        private LocalizedTextReference textReference;

        //------------------
        // 各種Prefab
        [SerializeField]
        private GameObject fishingFloatPrefab;

        [SerializeField]
        private GameObject dialoguePrefab;

        [SerializeField]
        private GameObject startEffectPrefab;

        [SerializeField]
        private GameObject idleEffectPrefab;

        [SerializeField]
        private GameObject raiseEffectPrefab;

        [SerializeField]
        private GameObject fishModelPrefab;

        [SerializeField]
        private GameObject[] manureEffectPrefabs;

        /// <summary>
        /// Spawned on the character at the moment a hit window opens.
        /// </summary>
        [SerializeField]
        private EmotionEffect emotionData;

        /// <summary>
        /// F.I.S.Hなどの特定の状況でのみ設定する.
        /// </summary>
        [Header("Debug")]
        [SerializeField]
        private Foodstuff debugFoodstuff;

        public LocalizedTextReference TextReference { get { return textReference;} }

        public GameObject FishModelPrefab { get { return fishModelPrefab; } }

        public GameObject FishModel { get { return fishModel; } }

        public GameObject[] ManureEffectPrefabs { get { return manureEffectPrefabs; } }

        public FieldActionGuide FieldActionGuide { get { return fieldActionGuide;} }

        public AudioSource Audio { get{ return audioSource;} }

        public bool IsRemoveDragonManureEffectSE { get { return isRemoveDragonManureEffectSE; } }

        //---------------------
        // Prefabから実体化したもの.
        private GameObject fishingFloatModel;

        private GameObject fishModel;

        private GameObject idleEffectObj;

        //---------------------
        // Animator.
        private Animator fishFloatAnimator;

        //---------------------
        // AudioSource.
        private AudioSource audioSource;

        //---------------------
        // 状態遷移用.
        private SimpleStateMachine<State> fsm;

        /// <summary>
        /// Created in Start; Create returns null when this object has no FoodstuffSpawner.
        /// </summary>
        private FoodstuffSpawnerHolder spawnerHolder;

        //---------------------
        // Repository.
        private FieldActionManager fieldActionManager;

        private FieldActionGuide fieldActionGuide;

        // ゲーム上での時間.
        private DateTime fishingDateTime = DateTime.MinValue;

        // 釣りを開始した時間
        private TimeSpan previousTime = TimeSpan.Zero;

        // 当たる判定の予約済みフラグ.
        private bool isHitChanceReserve = false;

        // 当たる判定のフラグ.
        private bool isHitChance = false;

        // 抽選済みかどうかのフラグ.
        private bool isLottery = false;

        // 当たっている時間計測用タイマー.
        private float hitTimer = 0;

        //---------------------
        // アニメーションが終わったイベント処理担当.
        private EventAnimationHelper eventAnimationHelper;

        //---------------------
        // 必要な情報の保管先.

        // フロートの位置(回収用).
        private Vector3 floatStartPosition = Vector3.zero;

        // フロートの回転(回収用).
        private Quaternion floatStartRotation = Quaternion.identity;

        // ヒットモーションの間隔(秒).
        private float hitInterval = 1.0f; // デフォルト値...

        // ヒットモーション後の待機時間.
        private float signAnimLength = 1.0f;

        // 釣った結果.
        private Result result = Result.Cancel;

        /// <summary>
        /// Set only at the end of Initialize, so Update does nothing until every reference, model
        /// and state has been set up.
        /// </summary>
        private bool isInitialized = false;

        // ドラゴンフンを使用時のエフェクトを表示する際のSE削除.
        private bool isRemoveDragonManureEffectSE = true;

        //-------------------------------------------------------------------.

        /// <summary>
        /// 釣竿を投げた時刻.
        /// </summary>
        private TimeSpan FishingTime { get { return fishingDateTime - DateTime.MinValue; } }

        //-------------------------------------------------------------------.

        /// <summary>
        /// nop
        /// </summary>
        public FieldActionFishing()
        {
        }

        //-------------------------------------------------------------------.

        /// <summary>
        /// 初期化.
        /// </summary>
        private void Start()
        {
            // Built first because Initialize waits on this holder before doing anything else.
            spawnerHolder = FoodstuffSpawnerHolder.Create(this);

            StartCoroutine(Initialize());
        }

        /// <summary>
        /// 初期化コルーチン.
        /// </summary>
        private IEnumerator Initialize()
        {
            // Everything below depends on a ready spawner, so setup is deferred until it reports
            // initialized.
            yield return new WaitUntil(() => spawnerHolder.IsInitialized());

            // Repository.
            fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");
            fieldActionGuide = GetComponent<FieldActionGuide>();

            //---------------------
            // アニメーション.

            // 各種アニメーションイベント関連.
            eventAnimationHelper = new EventAnimationHelper();
            eventAnimationHelper.Setup();
            // Animation completion is the only thing that moves the machine out of
            // UseDragonManure, Start and Raise.
            eventAnimationHelper.OnAnimationFinished += OnAnimationFinished;

            //---------------------
            // フロート.

            // 釣竿のフロートを生成.
            fishingFloatModel = Instantiate(fishingFloatPrefab, this.transform.position, this.transform.rotation, this.transform) as GameObject;

            // 生成した魚を子にする.
            fishModel = Instantiate(fishModelPrefab, this.transform.position, this.transform.rotation, this.transform) as GameObject;

            // 配置用パラメータ設定.
            FishingPointParam param = GetComponent<FishingPointParam>();

            // 座標置き換え.
            fishingFloatModel.transform.localPosition = param.FloatPosition;
            // Both models are children of this object, so FishingPointParam supplies per-spot
            // local offsets.
            fishModel.transform.localPosition = param.FishPosition;

            // 抽選パラメータ置き換え.
            chanceGameMinutes = param.ChanceGameMinutes;
            // These per-spot values replace whatever was set on chanceGameMinutes and chanceRate
            // in the Inspector.
            chanceRate = param.ChanceRate;

            // 回収用位置保持.
            floatStartPosition = fishingFloatModel.transform.position;
            // World pose is captured after the local offset is applied. Raise and Cancel restore
            // the float to it, and the splash, idle and manure effects spawn there.
            floatStartRotation = fishingFloatModel.transform.rotation;

            // Animator（フロートの動きを制御するためのもの）.
            fishFloatAnimator = fishingFloatModel.GetComponent<Animator>();

            // フロートは初めは非表示.
            fishingFloatModel.SetActive(false);

            // setup audio resources.
            audioSource = GetComponent<AudioSource>();

            //---------------------

            // 状態遷移用クラスを生成.
            fsm = new SimpleStateMachine<State>();
            fsm.Initialize();
            // The three null-padded delegate slots follow enter, update, exit order as used by
            // every AddState call here.
            fsm.AddState(State.Wait, null, OnUpdateWait, null);
            fsm.AddState(State.UseDragonManure, OnEnterUseDragonManure, null, OnExitUseDragonManure);
            fsm.AddState(State.Start, OnEnterStart, null, null);
            fsm.AddState(State.PreIdle, OnEnterPreIdle, null, null);
            fsm.AddState(State.Idle, OnEnterIdle, OnUpdateIdle, OnExitIdle);
            fsm.AddState(State.Raise, OnEnterRaise, null, OnExitRaise);
            fsm.AddState(State.Cancel, OnEnterCancel, null, null);
            fsm.AddState(State.Result, OnEnterResult, null, OnExitResult);
            // The machine starts in Wait, so the first Update call only watches for the Action
            // button.
            fsm.ChangeState(State.Wait);

            // すべての初期化終了.
            isInitialized = true;
        }

        /// <summary>
        /// Detaches the handler added in Initialize. The null check covers destruction before
        /// Initialize has reached that point.
        /// </summary>
        private void OnDestroy()
        {
            if (eventAnimationHelper != null)
            {
                eventAnimationHelper.OnAnimationFinished -= OnAnimationFinished;
            }
        }

        /// <summary>
        /// 毎フレーム更新処理.
        /// </summary>
        private void Update()
        {
            if (!isInitialized) { return; }

            // The action is kept enabled while foodstuffs remain or dragon manure can be used, so
            // an empty spot with manure still accepts input.
            var currentIsLocalEnable = spawnerHolder.IsLocalEnable();
            if (IsLocalEnable != currentIsLocalEnable)
            {
                IsLocalEnable = currentIsLocalEnable;
            }

            // Refreshes the display only when the spawner's empty state flips.
            if (spawnerHolder.IsChangedDisplay())
            {
                spawnerHolder.UpdateDisplay();
            }

            // Display syncing above runs even while the action is inactive; input, tips and state
            // updates below need it active.
            if (!IsActive) { return; }

            // プレイヤーが着地するまで待機.
            if (!eventAnimationHelper.IsGrounded) { return; }

            // TipsTrigger
            SingletonMonoBehaviour<HelpTipsManager>.Instance.OnTrigger(HelpTips.TriggerType.IntoFishingPoint, DialogueManager.Timing.NoWait);

            // アニメーション開始判定.
            eventAnimationHelper.Update();

            // 状態遷移.
            fsm.Update();
        }

        /// <summary>
        /// アニメーション終了後の状態遷移.
        /// </summary>
        /// <param name="clipName">アニメーションクリップ名.</param>
        private void OnAnimationFinished(string clipName)
        {
            // Only these three states react to finished clips, and only to their own clip. Other
            // states and other clip names are ignored.
            switch (fsm.Current)
            {
                case State.UseDragonManure:
                    if (clipName == PickUpAnimName)
                    {
                        fsm.ChangeState(State.Wait);
                    }
                    break;
                case State.Start:
                    if (clipName == FishingStartAnimName)
                    {
                        fsm.ChangeState(State.PreIdle);
                    }
                    break;
                case State.Raise:
                    if (clipName == FishingRaiseAnimName)
                    {
                        OnRaiseFinished();
                    }
                    break;
            }
        }

        /// <summary>
        ///　状態遷移: Wait.
        ///　条件を満たしていればStartに遷移.
        /// </summary>
        private void OnUpdateWait()
        {
            // Blocks re-entry while an action sequence is in progress.
            if (IsRunning) { return; }
            // Waits for the helper to report its clip index reset before allowing a new cast.
            if (!eventAnimationHelper.IsResetClipIndex()) { return; }

            // 行動判定.
            if (InputHelper.GetButtonDown(InputAlias.Action))
            {
                // True only when the spawner is empty and manure is available. Otherwise a normal
                // cast starts, even on an empty spot.
                if (spawnerHolder.IsUseDragonManure())
                {
                    // Runs when the dialog reports a choice. The game resumes for any value, but
                    // only 0 enters UseDragonManure.
                    Action<int> onEnterCallback = (value) =>
                    {
                        SingletonMonoBehaviour<PauseManager>.Instance.Resume();
                        if (value == 0)
                        {
                            // Once manure is used through the dialog, later manure effects keep
                            // their SimpleSEPlayer instead of having it stripped.
                            isRemoveDragonManureEffectSE = false;
                            fsm.ChangeState(State.UseDragonManure);
                        }
                    };
                    // The game is paused while the dialog is open; the callback above resumes it.
                    SingletonMonoBehaviour<PauseManager>.Instance.Pause();
                    CreateUseDragonManureDialog(textReference, onEnterCallback);
                }
                else
                {
                    fsm.ChangeState(State.Start);
                }
            }
        }

        /// <summary>
        /// Plays the pick-up facing the float. Its finish moves the machine to Wait, which runs
        /// OnExitUseDragonManure.
        /// </summary>
        private void OnEnterUseDragonManure()
        {
            IsRunning = true;
            eventAnimationHelper.EventStart();
            eventAnimationHelper.LookAtTarget(fishingFloatModel.transform);
            eventAnimationHelper.ChangeAnimation(PickUpAnimName, true, false, false, true);
        }

        private void OnExitUseDragonManure()
        {
            // Consumes the manure on the spawner and refreshes the fish, audio, guide and effect
            // before control returns to the player.
            spawnerHolder.Spawner.UseDragonManure();
            spawnerHolder.UpdateDisplay();
            eventAnimationHelper.EventEnd();
            IsRunning = false;
        }

        /// <summary>
        /// 状態遷移: Start Enter.
        /// </summary>
        private void OnEnterStart()
        {
            // Marks the sequence as running; OnExitResult clears it.
            IsRunning = true;

            // 時間計測リセット.
            fishingDateTime  = DateTime.MinValue;
            // fishingDateTime reset to DateTime.MinValue makes FishingTime zero, so the first
            // lottery cycle counts from the cast.
            previousTime = FishingTime;

            // フラグリセット.
            isHitChanceReserve = false;
            // All lottery flags are cleared so nothing carries over from a previous cast.
            isHitChance = false;
            isLottery = false;

            // Full-body IK is disabled here and re-enabled in OnExitResult, so every cast must end
            // through Result.
            eventAnimationHelper.EventStart();

            // 投下ポインを見ておく.
            eventAnimationHelper.LookAtTarget(fishingFloatModel.transform);

            // 投下モーション開始.
            eventAnimationHelper.ChangeAnimation(FishingStartAnimName);

            // フルボディＩＫを切っておく.
            eventAnimationHelper.SetEnableFullBodyIK(false);
        }

        /// <summary>
        /// Idleへの猶予.
        /// </summary>
        private void OnEnterPreIdle()
        {
            // 待機モーションに変更.
            eventAnimationHelper.ChangeAnimation(FishingLoopAnimName);

            // フロートを表示.
            fishingFloatModel.SetActive(true);

            // スプラッシュエフェクトを生成.
            Instantiate(startEffectPrefab, floatStartPosition, floatStartRotation);
            // The float appears with a splash and sound only after the cast clip has finished.
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                SEPlayer.Channel.kStandard,
                SEPlayer.Key.kMotionFishing);

            // Grace period in seconds before Idle, so the lottery and input handling do not start
            // the moment the float lands.
            StartCoroutine(WaitChangeState(waitChangeIdle, State.Idle));
        }

        /// <summary>
        /// 状態遷移: Idle Enter.
        /// </summary>
        private void OnEnterIdle()
        {
            // 待機エフェクトを生成.
            idleEffectObj = Instantiate(idleEffectPrefab, floatStartPosition, floatStartRotation);
        }

        /// <summary>
        /// 状態遷移: Idle Update.
        /// </summary>
        private void OnUpdateIdle()
        {
            // プレイヤーは動けなくする.
            if (PlayerController.ActiveInstance != null)
            {
                // Player control is switched off each frame in Idle if something has turned it
                // back on.
                if (PlayerController.ActiveInstance.IsEnableControll)
                {
                    PlayerController.ActiveInstance.IsEnableControll = false;
                }
            }

            // 時間更新.
            var elapsedTime = SingletonMonoBehaviour<GameTimer>.Instance.GetGameTimeAddSeconds(Time.deltaTime);
            // Converts this frame's real delta into game seconds, so the lottery follows game time
            // rather than wall-clock time.
            fishingDateTime = fishingDateTime.AddSeconds(elapsedTime);

            //---------------------
            // 魚がかかったかどうか抽選する.

            // 当たっていない場合のみ抽選判定を行う.
            if (!isHitChance) {

                // 経過時間(分).
                var currentTime = FishingTime - previousTime;
                // Once at least chanceGameMinutes have passed in this cycle, a number from 1 to
                // 100 is drawn once. With chanceRate 75, draws 1 to 75 reserve a hit (75%), and
                // with chanceRate 0 no draw can hit. A reserved hit plays the float's Poke and
                // records that clip length in signAnimLength.
                var currentMinutes = currentTime.TotalMinutes;

                // 抽選が終了していない && 規定時間を超えたら抽選.
                if (!isLottery && currentMinutes >= chanceGameMinutes)
                {
                    // すでに抽選判定は終了済み.
                    isLottery = true;

                    // 1 ~ 100までの乱数.
                    var random = UnityEngine.Random.Range(1, 101);

                    // 1%以上 && ( 確率が0: 必ず当たりにならない, 確率 未満だったら成功 ).
                    if (0 < chanceRate && random <= chanceRate)
                    {
                        // 次のフレームから当たりにする.
                        isHitChanceReserve = true;

                        // ヒットモーション開始.
                        fishFloatAnimator.CrossFadeInFixedTime("Poke", 0.1f, 0, 0f);

                        // 調子モーションの秒数を取得.
                        signAnimLength = GetCurrentAnimLength(fishFloatAnimator);

                        // The hit is only reserved here. It opens once elapsed time reaches
                        // chanceGameMinutes plus signAnimLength, for example 2 + 1.0 = 3.0.
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                            SEPlayer.Channel.kStandard,
                            SEPlayer.Key.kMotionDuringFishing);
                    }
                }

                // 調子合わせの時間は待機時間に加算.
                var maxMinutes = chanceGameMinutes + signAnimLength;

                // 規定時間を超えたら当たり表示.
                if (currentMinutes >= maxMinutes)
                {
                    // At the end of each cycle the reservation becomes the hit (or not), and
                    // previousTime moves to now so the next cycle counts from zero. A miss starts
                    // a new draw cycle.
                    isHitChance = isHitChanceReserve;
                    previousTime = FishingTime;
                    isHitChanceReserve = false;
                    isLottery = false;

                    // The hit window lasts one Pulling clip length, measured with hitTimer in real
                    // seconds.
                    if (isHitChance)
                    {
                        // ヒットモーション開始.
                        fishFloatAnimator.CrossFadeInFixedTime("Pulling", 0.3f, 0, 0f);
                        // モーションの秒数を取得.
                        hitInterval = GetCurrentAnimLength(fishFloatAnimator);
                        // 経過時間を0に.
                        hitTimer = 0f;

                        // 喜怒哀楽など.
                        emotionData.InstantiateEffect(eventAnimationHelper.Character);
                    }
                }
            }

            // 当たりが発生している状態での処理.
            if (isHitChance) {

                // 経過時間.
                hitTimer += Time.deltaTime;

                // 経過時間が終わったら当たり終了.
                if (hitTimer > hitInterval)
                {
                    // When the window expires the float returns to Idle. Lottery timing resumes
                    // from the previousTime set when the hit opened.
                    isHitChance = false;
                    fishFloatAnimator.CrossFadeInFixedTime("Idle", 0.3f, 0, 0f);
                }
            }

            //---------------------
            // キー入力判定.

            // アクションキー: 釣竿の回収開始.
            if (InputHelper.GetButtonDown(InputAlias.Action))
            {
                // Action counts as Success only while isHitChance is true, so pressing before or
                // after the window gives Failure.
                result = isHitChance ? Result.Success : Result.Failure;
                fsm.ChangeState(State.Raise);
            }
            // ジャンプキー: 操作を止める.
            else if (InputHelper.GetButtonDown(InputAlias.Jump))
            {
                // Jump abandons the cast without raising; Cancel still routes through Result so IK
                // and IsRunning get restored.
                result = Result.Cancel;
                fsm.ChangeState(State.Cancel);
            }
        }

        /// <summary>
        /// 状態遷移: Idle Exit.
        /// </summary>
        private void OnExitIdle()
        {
            // Runs on any exit from Idle, so the idle effect is removed on both Raise and Cancel.
            if (idleEffectObj)
            {
                Destroy(idleEffectObj);
            }
        }

        /// <summary>
        /// 状態遷移: Raise Enter.
        /// </summary>
        private void OnEnterRaise()
        {
            // The float is hidden and put back at its captured pose, ready for the next cast.
            eventAnimationHelper.ChangeAnimation(FishingRaiseAnimName);

            // フロートを非表示にする.
            fishingFloatModel.SetActive(false);

            // 座標/回転をリセット.
            fishingFloatModel.transform.position = floatStartPosition;
            fishingFloatModel.transform.rotation = floatStartRotation;

            // The splash is delayed so it lines up with the raise motion. The machine moves on
            // only when the raise clip finishes.
            StartCoroutine(RaiseSplashEffect());
        }

        /// <summary>
        /// Uses real-time seconds, so the delay still elapses if game time is scaled.
        /// </summary>
        private IEnumerator RaiseSplashEffect()
        {
            // スプラッシュエフェクトを生成.
            yield return new WaitForSecondsRealtime(waitSplashEffect);

            // A Success gets the raise splash and a Failure gets the cast splash; a Cancel result
            // gets none.
            if (result == Result.Success || result == Result.Failure)
            {
                GameObject effectObject = (result == Result.Success) ? raiseEffectPrefab : startEffectPrefab;
                Instantiate(effectObject, floatStartPosition, floatStartRotation);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kFieldFishing);
            }
        }

        /// <summary>
        /// 回収モーション終了時.
        /// </summary>
        private void OnRaiseFinished()
        {
            // After the raise clip ends, waits waitChangeResult seconds before showing the result.
            StartCoroutine(WaitChangeState(waitChangeResult, State.Result));
        }

        private void OnExitRaise()
        {
        }

        /// <summary>
        /// 状態遷移: Cancel Enter.
        /// </summary>
        private void OnEnterCancel()
        {
            // Has no animation-finished hook, so the move to Result is purely timed.
            eventAnimationHelper.ChangeAnimation(FishingEndAnimName);

            // フロートを非表示にする.
            fishingFloatModel.SetActive(false);

            // 座標/回転をリセット.
            fishingFloatModel.transform.position = floatStartPosition;
            fishingFloatModel.transform.rotation = floatStartRotation;

            StartCoroutine(WaitChangeState(waitChangeResult, State.Result));
        }

        /// <summary>
        /// 状態遷移: Result Enter.
        /// </summary>
        private void OnEnterResult()
        {
            // Result is entered after both a raise and a cancel.
            eventAnimationHelper.ChangeAnimation(FishingEndAnimName);

            if (result == Result.Success)
            {
                // If the stock was emptied in the meantime, an error is logged and no item or
                // dialog is produced.
                if (spawnerHolder.Spawner.IsEmptyFoodstuffs())
                {
                    Debug.LogErrorFormat("{0}: Foodstuff is empty.", name);
                    fsm.ChangeState(State.Wait);
                    return;
                }

                // The caught item's foodstuff is also stored on the FishActionParam singleton for
                // use elsewhere.
                var itemData = spawnerHolder.Spawner.AddItemData();
                SingletonMonoBehaviour<FishActionParam>.Instance.fishFoodStuff = itemData.ProducedFoodstuff;
                // 釣れた結果: ダイアログ.
                CreateDialog(itemData);
                // Refreshes the display because taking an item may have emptied the spot.
                spawnerHolder.UpdateDisplay();
            }
            else
            {
                // 結果帯向けのエフェクトは出していないのでWaitへ遷移する.
                fsm.ChangeState(State.Wait);
            }
        }

        /// <summary>
        /// Undoes the setup done in OnEnterStart, whether the machine leaves Result by the dialog
        /// callback or right away.
        /// </summary>
        private void OnExitResult()
        {
            eventAnimationHelper.EventEnd();

            // フルボディＩＫを戻しておく.
            eventAnimationHelper.SetEnableFullBodyIK(true);
            IsRunning = false;
        }

        /// <summary>
        /// Transition after a delay in scaled seconds. It does not check the current state, so the
        /// change happens even if the state moved in the meantime.
        /// </summary>
        private IEnumerator WaitChangeState(float seconds, State next)
        {
            yield return new WaitForSeconds(seconds);
            fsm.ChangeState(next);
        }

        //-------------------------------------------------------------------.

        private void CreateDialog(ItemDataFoodstuff itemData)
        {
            // The localized text is a format string whose {0} receives the caught foodstuff's
            // localized name.
            var text = LocalizedTextRepository.Find(textReference);
            var message = string.Format(text, itemData.ProducedFoodstuff.GetLocalizedName());

            var param = new DialogueElement();
            param.MessageText = message;
            param.Sprite = itemData.ProducedFoodstuff.Foodstuff.thumbnail;
            param.Prefab = dialoguePrefab;
            // When the dialog reports back, OnEnterCallback returns the machine to Wait, ending
            // the Result state.
            param.SetOnEnterCallback(OnEnterCallback);

            SingletonMonoBehaviour<DialogueManager>.Instance.SetDialogue(
                param,
                DialogueManager.Timing.NoWait,
                DialogueManager.DialogType.Standard);
        }

        /// <summary>
        /// Any dialog value ends the result; the value itself is ignored.
        /// </summary>
        private void OnEnterCallback(int value)
        {
            fsm.ChangeState(State.Wait);
        }

        // アニメーションステートを取得して、モーションの再生時間を取得する.
        private float GetCurrentAnimLength(Animator animator)
        {
            // Reads the first clip on layer 0 and returns its length in seconds. It returns 0 when
            // no clip is playing, which shortens the hit window and the sign delay.
            var currentAnimatorClip = animator.GetCurrentAnimatorClipInfo(0);
            if (currentAnimatorClip != null && 0 < currentAnimatorClip.Length)
            {
                var clip = currentAnimatorClip[0].clip;
                return clip.length;
            }
            return 0f;
        }

        //-------------------------------------------------------------------.

        /// <summary>
        /// 釣り場の食材スポナー管理.
        /// </summary>
        private class FoodstuffSpawnerHolder : SpawnerHolder
        {
            /// <summary>
            /// Owner back-reference for reaching the fish model, audio, guide, manure prefabs and
            /// float pose.
            /// </summary>
            private FieldActionFishing owner;

            private FoodstuffSpawner spawner;

            // 前回の食材が空かどうか.
            private bool isEmptyOld;

            // 表示中のドラゴンフンのエフェクト.
            private GameObject manureEffect;

            // 表示中のドラゴンフンのエフェクト番号.
            private int currentManureIndex = -1;

            public FoodstuffSpawner Spawner { get { return spawner; } }

            /// <summary>
            /// Use Create, which returns null rather than a holder when the owner has no
            /// FoodstuffSpawner.
            /// </summary>
            public FoodstuffSpawnerHolder(FieldActionFishing owner, FoodstuffSpawner spawner)
            {
                this.owner = owner;
                this.spawner = spawner;
            }

            /// <summary>
            /// スポナーを持っていれば生成する.
            /// </summary>
            public static FoodstuffSpawnerHolder Create(FieldActionFishing owner)
            {
                var foodstuffSpawner = owner.GetComponent<FoodstuffSpawner>();
                if (foodstuffSpawner != null)
                {
                    return new FoodstuffSpawnerHolder(owner, foodstuffSpawner);
                }
                return null;
            }

            public override bool IsInitialized()
            {
                return spawner.IsInitialized();
            }

            public override bool IsLocalEnable()
            {
                // Enabled while stock remains or manure can restock it.
                return !spawner.IsEmptyFoodstuffs() || spawner.AvailableDragonManure();
            }

            public override bool IsEmpty()
            {
                return spawner.IsEmptyFoodstuffs();
            }

            public override bool IsChangedDisplay()
            {
                // isEmptyOld starts false, so a spawner that starts empty reports a change on the
                // first check.
                var isEmpty = spawner.IsEmptyFoodstuffs();
                if (isEmptyOld != isEmpty)
                {
                    isEmptyOld = isEmpty;
                    // Becoming empty removes the manure effect and resets its index, so
                    // ShowDragonManureEffect will recreate it.
                    if (isEmpty)
                    {
                        HideDragonManureEffect();
                        currentManureIndex = -1;
                    }
                    return true;
                }
                return false;
            }

            public override void UpdateDisplay()
            {
                // Empty hides every renderer under the fish model, silences the ambient audio and
                // switches the guide to the manure prompt. Stocked reverses all three.
                var isEmpty = spawner.IsEmptyFoodstuffs();

                // 魚の表示切り替え.
                if (owner.FishModel)
                {
                    var renderers = owner.FishModel.GetComponentsInChildren<Renderer>();
                    foreach (var renderer in renderers)
                    {
                        renderer.enabled = !isEmpty;
                    }
                }

                // 環境音の切り替え.
                if (owner.Audio)
                {
                    owner.Audio.enabled = !isEmpty;
                }

                // ガイドの文言切り替え.
                var textId = isEmpty ? TextIdGuideManure : TextIdGuideFishing;
                // Changes the text ID on the guide's shared LocalizedTextReference rather than
                // swapping references.
                owner.FieldActionGuide.ChangeGuide(textId);
                // Called on every display refresh; it rebuilds the effect only when the manure
                // count maps to a different prefab.
                ShowDragonManureEffect();
            }

            /// <summary>
            /// ドラゴンフンを使用するかどうか.
            /// </summary>
            public bool IsUseDragonManure()
            {
                // Selects the manure dialog path in OnUpdateWait.
                return spawner.IsEmptyFoodstuffs() && spawner.AvailableDragonManure();
            }

            private void ShowDragonManureEffect()
            {
                var prefabs = owner.ManureEffectPrefabs;
                if (Extensions.IsNullOrEmpty(prefabs)) { return; }

                var count = spawner.DragonManureCount();
                if (count < 1) { return; }

                // Manure count n selects prefab n-1; for example, 2 uses prefabs[1]. A count
                // beyond the array, or a null entry, leaves the current effect as it is.
                var index = count - 1;
                if (index < prefabs.Length && prefabs[index] && currentManureIndex != index)
                {
                    HideDragonManureEffect();
                    currentManureIndex = index;
                    var position = owner.floatStartPosition;
                    var rotation = owner.floatStartRotation;
                    // Parented to the owner at the float's start pose.
                    manureEffect = UnityEngine.Object.Instantiate(prefabs[index], position, rotation, owner.transform);
                    // Stays true until manure has been used through the dialog, so effects shown
                    // before that have their SimpleSEPlayer removed.
                    if (owner.IsRemoveDragonManureEffectSE)
                    {
                        UnityEngine.Object.Destroy(manureEffect.GetComponent<SimpleSEPlayer>());
                    }
                }
            }

            private void HideDragonManureEffect()
            {
                // The reference is cleared so the unity-null check does not try to destroy it
                // again.
                if (manureEffect)
                {
                    UnityEngine.Object.Destroy(manureEffect);
                    manureEffect = null;
                }
            }
        }
    }
}
