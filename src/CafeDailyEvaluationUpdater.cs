/*
 * Runs the cafe's evaluation once per in-game day. Update polls every frame outside loading, event
 * scenes and conversations, and StartEvatuteCafeRepuration filters out the cases that must not
 * run. Those are a run already in progress, a day already handled, main quest progress below the
 * start threshold, and pending orders when not sleeping. The coroutine then locks player input and
 * pauses the game, computes satisfaction and reputation, shows the daily result view and waits for
 * it to close. After that it clears orders, unloads unused assets and resumes play. gameDays is
 * the shared marker of the last evaluated day; Reset moves it to today on start and after a saved
 * game loads.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
namespace BRIMELIN {
/// <summary>
/// 1日一回の喫茶店状況更新(評判・満足度の計算）を行う
/// </summary>
public class CafeDailyEvaluationUpdater : SingletonMonoBehaviour<CafeDailyEvaluationUpdater>
{
        // チュートリアル（開店許可以前）の状態では評判の演算は行いません。
    [SerializeField]
    private int cafeEvaluationStartMainQuestProgress = 20000;

    [SerializeField]
    private Quest questMain = null;        //メインクエスト

    /// <summary>
    /// 喫茶店の営業時間
    /// </summary>
    [SerializeField]
    private TimeSlot cafeBusinessHours = null;

    /// <summary>
    /// 更新処理を行った通算日数
    /// </summary>
    private int gameDays;

    /// <summary>
    /// 1日一回の評判・満足度の更新(カフェの演算）を行っている
    /// </summary>
    private bool isRunning;

        /// <summary>
        /// 1日一回の評判・満足度の更新(カフェの演算）を行っている
        /// </summary>
        public bool Running {
            // True from the first step of the coroutine until it has resumed the game.
            get { return isRunning; }
        }

    /// <summary>
    /// gameDaysを現在の状態に初期化する。
    /// </summary>
    public void Reset()
    {
        // Marking today as already evaluated means the next run happens only once the day counter
        // moves on.
        gameDays = GameTimer.Instance.GameTime.Days;
    }

    protected void Start()
    {
        Reset();
        // Without this, loading a save from another day would leave the old gameDays in place and
        // start an evaluation right after loading.
        SceneSequencer.OnLoadSavedGame += Reset;
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the static event from calling Reset on a destroyed object.
        SceneSequencer.OnLoadSavedGame -= Reset;
    }

    void Update()
    {
        if (SceneSequencer.Instance.IsLoading) return;
        if (SceneSequencer.Instance.IsEventScene) return;
        if (ConversationSequencer.InConversation) return;

        // The normal per-frame path uses a full work-time rate and the non-sleep rules, so pending
        // orders delay evaluation.
        StartEvatuteCafeRepuration(1f, false);
    }

        /// <summary>
        /// 1日１回店舗状況の更新を開始する。
        /// </summary>
    public void StartEvatuteCafeRepuration(float workTimeRate, bool sleep)
    {
        // This prevents a second coroutine while the first waits on the result view.
        if (isRunning) return;

        // カフェ状態を更新したかどうか
        if (gameDays == GameTimer.Instance.GameTime.Days) return;

        //  チュートリアル中は、カフェ状態への影響はなし
        //  狭く言えば、本格的な計算を開始するまでは、カフェ状態起算を1日ずつ延長して行くだけです
        if (QuestConditionRepository.Instance.MainQuestCurrentTaskProgress < cafeEvaluationStartMainQuestProgress)
        {
            //  gameDaysを、本格的に計算を開始する最初の日まで前に、送っておく。
            gameDays = GameTimer.Instance.GameTime.Days;
            // Moving gameDays forward each day means the first real evaluation covers only the day
            // the threshold was passed, not the tutorial days.
            return;
        }

        //  就寝時以外は、処理中の注文が残っている間は更新処理を行わない
        if (!sleep && !OrderRepository.Instance.IsWorkinigOrderEmpty(true))
        {
            // gameDays is left unchanged, so the check is retried every frame until the working
            // orders are empty.
            return;
        }

        // The coroutine runs synchronously up to its first yield, so isRunning and gameDays are
        // already updated when this call returns.
        StartCoroutine(EvatuteCafeRepuration(workTimeRate));
    }



    /// <summary>
    /// 喫茶店評価更新
    /// </summary>
    public IEnumerator EvatuteCafeRepuration(float workTimeRate)
    {
        isRunning = true;

        // プレイヤーの操作、ポーズを禁止
        if (PlayerController.ActiveInstance != null)
        {
            PlayerController.ActiveInstance.IsEnableControll = false;
        }
        // The pause is released only after the result view closes and assets are unloaded.
        SingletonMonoBehaviour<PauseManager>.Instance.Pause();

        //内部評価、カフェ評価算出
        gameDays = GameTimer.Instance.GameTime.Days;

        //  注文履歴を一定以上たったら削除する
        OrderHistory.Instance.RemoveExpiredOrder(gameDays);

        DailyCollectionHolder.Instance.UpdateCollection();

        // This must run before the result view is shown so that it displays the new values.
        UpdateCharacterSatisfactionAndCafeRepuration(workTimeRate);

        MenuDailyResultViewer.Instance.ShowResultView();

        // The view is polled once per frame until the player closes it.
        while (!MenuDailyResultViewer.Instance.IsFinished)
        {
            yield return null;
        }

        //注文情報を更新するのはここでOK
        //OrderHistoryに注文が残されているので、落ちても大丈夫です
        OrderRepository.Instance.CleanUp();


        // メモリの空きを作成する
        yield return SceneSequencer.Instance.UnloadUnusedAssets();

        // プレイヤーの操作を許可
        if (PlayerController.ActiveInstance != null)
        {
            PlayerController.ActiveInstance.IsEnableControll = true;
        }
        // This mirrors the Pause and the control lock at the start.
        SingletonMonoBehaviour<PauseManager>.Instance.Resume();

        isRunning = false;

        yield return null;
    }

    /// <summary>
    /// 客の満足度、カフェ評判更新
    /// </summary>
    private void UpdateCharacterSatisfactionAndCafeRepuration(float workTimeRate)
    {
        var mainQuestCondition = QuestConditionRepository.Instance.Find(this.questMain);

        //内部評価の算出
        List<Order> orders
            = OrderHistory.Instance.FindUnevaluateOrders();
        // CafeEvaluator, and the CafeWorksEvaluator it calls, read the same unevaluated orders, so
        // the reset after this call is what marks them as consumed.
        CafeEvaluator.Instance.UpdateCharacterSatisfactionAndCafeRepuration(
            orders, QuestConditionRepository.Instance.MainQuestCurrentTaskProgress, workTimeRate);

        //注文評価の記録を削除
        OrderHistory.Instance.ResetUnevaluateOrders();
    }
}
}
