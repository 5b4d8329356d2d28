/*
 * Offers a return-home prompt in the field. Update waits for a ReturnToCafe press while the gates
 * for conversation, loading, overlay, dialogs, control, dragon call and fade are all clear. It
 * then locks the player, pauses and shows a two-choice dialog. OnEnterCallback restores control
 * and resumes on either choice. Choice 0 asks QuestExecuter for a replacement destination, stores
 * held food, sets the relocator, starts the scene change and notifies help tips.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary> 家に帰る処理 </summary>
    public class GoHome : MonoBehaviour
    {
        /// <summary> ダイアログ表示テキスト(家へ帰る) </summary>
        private readonly string GoHomeID = "MenuDialog_GoHome";

        /// <summary> ダイアログ表示テキスト(家に帰らず散歩する) </summary>
        private readonly string NotGoHomeID = "MenuDialog_NotGoHome";

        /// <summary> ダイアログの表示テキスト(家に帰る) </summary>
        [SerializeField]
        private LocalizedTextReference textReference = default;

        /// <summary>
        /// 家に帰る場所
        /// </summary>
        [SerializeField]
        private SceneList nextScene = default;

        /// <summary>
        /// プレイヤー操作
        /// </summary>
        private PlayerController playerController;

        /// <summary>
        /// 処理中かどうか
        /// </summary>
        private bool isRunning = false;

        /// <summary>
        /// 配置したシーンに訪れた時のデフォルトのリロケーター名
        /// </summary>
        [SerializeField]
        string relocatorName = string.Empty;




        /// <summary>
        /// 帰宅処理のダイアログ作成
        /// </summary>
        private void CreateDialog()
        {
            DialogueElement dialogueElement = new DialogueElement();
            // 選択肢の表示を追加して行く

            textReference.TextID = GoHomeID;
            // The same reference is reused by swapping TextID, and it is left holding NotGoHomeID
            // afterwards.
            string GoHomeText = LocalizedTextRepository.Find(textReference); // テキストリファレンスを適応しその値を返す
            textReference.TextID = NotGoHomeID;
            string NotGoHomeText = LocalizedTextRepository.Find(textReference);

            // Button order fixes index 0 as "go home", which OnEnterCallback checks with value !=
            // 0.
            dialogueElement.AddDialogueButton(GoHomeText); // 選択肢の表示を追加する
            dialogueElement.AddDialogueButton(NotGoHomeText);
            dialogueElement.SetOnEnterCallback(OnEnterCallback);
            dialogueElement.DefaultIndex = 0; // 初期設定番号
            dialogueElement.IsForceLoop = true;

            SingletonMonoBehaviour<DialogueManager>.Instance.SetDialogue(dialogueElement,
                DialogueManager.Timing.NoWait,
                DialogueManager.DialogType.Standard);
        }

        /// <summary>
        /// ダイアログ選択時に呼ばれるコールバック
        /// </summary>
        /// <param name="value">選択値</param>
        private void OnEnterCallback(int value)
        {
            // Control and pause are restored before the choice is checked, so declining also
            // unlocks the player.
            playerController.IsEnableControll = true; //プレイヤーを操作できるようにする

            playerController = null; // プレイヤーの参照を解放する

            SingletonMonoBehaviour<PauseManager>.Instance.Resume(); //　ポーズマネージャを再開する

            isRunning = false; // 処理中を終了する

            if (value != 0) // 帰るを選んでいない場合は
            {
                return; // 処理を無し
            }

            SceneList to = SingletonMonoBehaviour<QuestExecuter>.Instance.OnEixtScene(nextScene); // クエストの状況から次のシーンをtoに入れる
            // A null result from QuestExecuter keeps the configured scene.
            SceneList _next = (to == null) ? nextScene : to; // もし次のシーンが空（サブクエが発生しない）の場合は、次のシーンを入れる

            // Example: if the quest redirects to another scene, storing food waits for
            // OnFadeInFinished; otherwise it uses NoWait.
            DialogueManager.Timing timing = _next == nextScene
                    ? DialogueManager.Timing.NoWait
                    : DialogueManager.Timing.OnFadeInFinished;

            // 持っている食材を自動で食材BOXに入れる処理
            if (SingletonMonoBehaviour<StockFoodManager>.Instance.CheckPlayerItem())    // プレイヤーアイテムがあるか？
            {
                // Food is stored only if CheckPlayerItem reports something to store.
                SingletonMonoBehaviour<StockFoodManager>.Instance.Store(timing, null);
            }

            // The relocator name is set before the scene change starts.
            SingletonMonoBehaviour<SceneSequencer>.Instance.RelocatorName = relocatorName; // シーンシーケンサーのリロケーター名
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(_next); // シーンシーケンサーのシーン遷移メソッドに次のシーンを渡して実行

            SingletonMonoBehaviour<HelpTipsManager>.Instance.OnExitScene(_next); //ヘルプマネージャーにシーン退出を通知
        }




        /// <summary>
        /// 更新処理
        /// </summary>
        void Update()
        {
            // フィールドで無い時は
            if (SceneSequencer.IsInField() == false)
            {
                return;
            }

            // Any of these gates skips the whole frame, including the button check.
            if (ConversationSequencer.InConversation) { return; }
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading) { return; }
            if (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading) { return; }
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene) { return; }
            if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0) { return; }
            if (PlayerController.ActiveInstance == null) { return; }

            // プレイヤーが操作可能な時のみ
            if (PlayerController.ActiveInstance.IsEnableControll == false)
            {
                return;
            }

            // ドラゴンが呼び出されていたら反応しない
            if (SingletonMonoBehaviour<DragonStatus>.Instance.IsDishGetApproach)
            {
                return;
            }

            // シーン切り替え演出が終了していない場合、処理は行わない
            if (!SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished || SingletonMonoBehaviour<TransitionFadeScreen>.Instance.fadeMode == TransitionFadeScreen.FadeMode.FadeOut)
            {
                return;
            }

            // ボタンが押されたら
            if (InputHelper.GetButtonDown(InputAlias.ReturnToCafe))
            {
                // 処理中だったら処理をキャンセルして帰る
                if (isRunning)
                {
                    // When isRunning is set, a press cancels all dialogues instead of opening
                    // another.
                    SingletonMonoBehaviour<DialogueManager>.Instance.CancelAllDialogues();
                    return;
                }

                // プレイヤーを捜す
                playerController = GetComponentInChildren<PlayerController>();
                if (playerController == null)
                {
                    return;
                }

                // 動かないように処理
                playerController.IsEnableControll = false;

                // ポーズする
                SingletonMonoBehaviour<PauseManager>.Instance.Pause();

                // 帰宅処理のダイアログ作成
                CreateDialog();

                // 処理中に変更
                isRunning = true;
            }
        }
    }
}
