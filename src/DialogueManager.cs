/*
 * Queues dialogue elements per type and turns them into on-screen dialogues one at a time,
 * tracking every registered dialogue in one list. A Create* method builds an element, sets its
 * prefab and passes it to SetDialogue, which enqueues it. Depending on Timing, SetDialogue then
 * hands it to DialogueCreator at once, leaves it waiting, or passes the timing to DialogReserver.
 * A closing dialogue calls RemoveDialogue, which destroys it, creates the next queued element of
 * the same type, calls SetUIKey on the new last dialogue and may hide the mouse cursor. Standard
 * and Notification elements use separate queues, so a notification can appear while a Standard
 * dialogue is open.
 */
namespace BRIMELIN
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// 全てのUIを担うダイアログを管理する唯一のクラス
    /// ダイアログの新規作成はこのクラスを介す必要がある
    /// </summary>
    public class DialogueManager : SingletonMonoBehaviour<DialogueManager>
    {
        /// <summary>
        /// Selects which queue an element enters and which registered dialogues count for the
        /// NoWait check and the last-in-list lookup.
        /// </summary>
        public enum DialogType
        {
            Standard = 0,
            Notification, //!< 実績取得ダイアログなど, Standardダイアログがあっても表示される
        }

        /// <summary>
        /// ダイアログを出す場面によって、ダイアログ生成のタイミングを変える
        /// </summary>
        public enum Timing
        {
            NoWait, //!< ダイアログを出したいときに出す, ダイアログ同士の被りを考慮する
            ForceNoWait, //!< 他のダイアログの状況に関わらず、ダイアログを出したいときに出す, ダイアログ同士の被りを考慮しない
            OnFadeInFinished, //!< フィールドのフェードインが終わった後に出す
            OnEventSceneFinished, //!< 全ての開始演出を終了した際にだす
        }

        /// <summary>
        /// Shared navigation frame that popups switch on and fill with their key hints, and switch
        /// off when they finish hiding.
        /// </summary>
        public NaviFlameUI NaviFlame
        {
            get { return naviFlame; }
        }

        /// <summary>
        /// Prefabs assigned in the inspector; each Create* method stamps one of them onto the
        /// element's Prefab before queuing it.
        /// </summary>
        [SerializeField]
        private GameObject horizontalDialogBox;
        [SerializeField]
        private GameObject singleMsgDialogBox;
        [SerializeField]
        private GameObject useDragonManureDialogBox;
        [SerializeField]
        private GameObject textInputPopup;
        [SerializeField]
        private GameObject tipsDialog;
        [SerializeField]
        private GameObject notificationDialog;
        [SerializeField]
        private GameObject restorationDialog;
        [SerializeField]
        private GameObject storyChoiceDialog = null;

        [SerializeField]
        private NaviFlameUI naviFlame = null;

        [SerializeField]
        private GameObject errMsgDialog;

        /// <summary>
        /// Taken from the same GameObject in Awake; every dialogue is built through it in
        /// CreateDialog, so the component must be present there.
        /// </summary>
        private DialogueCreator dialogueCreator;

        /// <summary>
        /// Registered dialogues in registration order; the last entry of a type is treated as the
        /// topmost, and the shown popups accept input only while they are that entry.
        /// </summary>
        private List<DialogueBase> currentDialogs = new List<DialogueBase>();

        /// <summary>
        /// Elements waiting to be shown, one FIFO queue per DialogType, so notifications never wait
        /// behind Standard elements.
        /// </summary>
        private Queue<DialogueElement> standardElementQueue = new Queue<DialogueElement>();
        private Queue<DialogueElement> notificationElementQueue = new Queue<DialogueElement>();

        #region [MonoBehaviour methods]

        protected override void Awake()
        {
            base.Awake();

            dialogueCreator = GetComponent<DialogueCreator>();
        }

        #endregion

        #region [public methods]
        /// <summary>
        /// ダイアログ一覧に新規ダイアログを登録
        /// </summary>
        /// <param name="dialogue">Dialog.</param>
        public void RegisterDialogue( DialogueBase dialogue )
        {
            // No duplicate check, so registering the same dialogue twice makes it count twice in
            // GetCurrentDialogueCount.
            currentDialogs.Add( dialogue );
        }

        /// <summary>
        /// 全てのダイアログを閉じる
        /// スプリットスクリーンなど、ダイアログのラウンチ中に使う
        /// </summary>
        public void CancelAllDialogues()
        {
            // Walks backwards because OnEnterButton on DialogueNotification, DialoguePopup and
            // DialoguePopupPlant calls RemoveDialogue, which shrinks this list; going from the end
            // keeps the indices still to visit valid.
            for ( int i = currentDialogs.Count - 1; i >= 0; i-- )
            {
                DialogueBase eachDialog = currentDialogs [i];
                // -1 means closing without a choice; subclasses forward it to the element callback
                // or, as DialoguePopupPlantInfo does, start their hide animation.
                eachDialog.OnEnterButton( -1 );
            }
            // Clears whatever the callbacks left in the list, including dialogues that only
            // started hiding here.
            currentDialogs.Clear();
        }

        /// <summary>
        /// ダイアログ一覧からダイアログを削除,
        /// ダイアログの破棄
        /// ダイアログのキーを切り替え
        /// Pausing状態でも表示され続けるダイアログがない場合、マウスカーソルを非表示に
        /// </summary>
        /// <param name="dialogue">Dialog.</param>
        public void RemoveDialogue( DialogueBase dialogue )
        {
            // Captured first because the queue refill, key switch and cursor rule below all depend
            // on the type of the dialogue being closed.
            var dialogueType = dialogue.DialogueType;

            // ダイアログ削除
            if ( currentDialogs.Contains( dialogue ) )
            {
                // Only listed dialogues are destroyed, but the refill after this block runs on
                // every call, so each call, even for an unlisted dialogue, can bring up one queued
                // element of this type.
                currentDialogs.Remove( dialogue );
                Destroy( dialogue.gameObject );
            }

            // 次のダイアログを呼ぶ
            CreateDialog( dialogueType );

            // ダイアログのキー切り替え
            DialogueBase lastDialog = GetLastItemInList( dialogueType );
            // Null means no dialogue of this type remains registered; otherwise the new last one
            // gets its navigation keys back through SetUIKey.
            if ( lastDialog != null )
            {
                lastDialog.SetUIKey();
            }

            // マウスカーソル非表示条件
            if ( PauseManager.IsPaused == false
              && SceneSequencer.IsInTitle() == false 
              && dialogueType == DialogType.Standard 
              && lastDialog == null )
            {
                // The cursor is hidden only when the last Standard dialogue has closed outside
                // pause and outside the title scene; CreateDialog turns it back on for the next
                // Standard dialogue when not paused.
                MouseCursor.EnableGUI = false;
            }
        }
        /// <summary>
        /// ダイアログ格納リストに要素を追加
        /// </summary>
        public void SetDialogue( DialogueElement element, Timing timing = Timing.NoWait, DialogType type = DialogType.Standard )
        {
            // The element is queued in every case; the timing switch below only decides when the
            // next element is taken from the queue.
            switch ( type )
            {
                case DialogType.Standard:
                    {
                        standardElementQueue.Enqueue( element );
                    }
                    break;

                case DialogType.Notification:
                    {
                        notificationElementQueue.Enqueue( element );
                    }
                    break;
            }
            
            switch ( timing )
            {
                case Timing.NoWait:
                    {
                        // Example: with one Standard dialogue registered the count is 1, so the
                        // new element waits until RemoveDialogue takes it from the queue after
                        // that dialogue closes.
                        if ( GetCurrentDialogueCount(type) <= 0 )
                        {
                            CreateDialog( type ); 
                        }
                    }
                    break;

                case Timing.ForceNoWait:
                    {
                        // Creates the next queued element even while others of this type are on
                        // screen; because the queue is FIFO, that is the new element only if
                        // nothing older was waiting.
                        CreateDialog( type );
                    }
                    break;

                case Timing.OnFadeInFinished:
                case Timing.OnEventSceneFinished:
                    {
                        // The element stays queued and only the timing goes to DialogReserver; it
                        // is created only when the public CreateDialog() or a RemoveDialogue call
                        // takes it from the queue.
                        DialogReserver.ReserveDialog( timing );
                    }
                    break;
            }
        }

        /// <summary>
        /// 全種類のダイアログを生成
        /// </summary>
        public void CreateDialog()
        {
            // Takes at most one element from each queue, Standard first, then Notification.
            CreateDialog( DialogType.Standard );
            CreateDialog( DialogType.Notification );
        }

        /// <summary>
        /// ダイアログ格納リストから次のダイアログを生成
        /// </summary>
        private void CreateDialog( DialogType type )
        {
            switch ( type )
            {
                case DialogType.Standard:
                    {
                        // DialogueElementがない場合は出力しない
                        if ( standardElementQueue.Count == 0 )
                        {
                            // An empty queue is a normal case, since RemoveDialogue calls this
                            // after every close.
                            return;
                        }

                        // ダイアログ生成
                        var eachElement = standardElementQueue.Dequeue();
                        // Dequeued before creation, so this queue never hands the same element out
                        // twice.
                        dialogueCreator.CreateDialogue( eachElement, type );

                        // ポーズ中でない場合のみ, マウスカーソルを表示
                        if ( PauseManager.IsPaused == false )
                        {
                            MouseCursor.EnableGUI = true;
                        }
                    }
                    break;

                case DialogType.Notification:
                    {
                        // DialogueElementがない場合は出力しない
                        if ( notificationElementQueue.Count == 0 )
                        {
                            return;
                        }

                        // ダイアログ生成
                        var eachElement = notificationElementQueue.Dequeue();
                        // Notifications leave the mouse cursor unchanged.
                        dialogueCreator.CreateDialogue( eachElement, type );
                    }
                    break;
            }         
        }

        /// <summary>
        /// typeダイアログの出現数を返す
        /// </summary>
        public int GetCurrentDialogueCount( DialogType type = DialogType.Standard )
        {
            // FindAll builds a new list on each call and only its Count is used; the result is 0
            // when no dialogue of the type is registered.
            var result = currentDialogs.FindAll( (DialogueBase dialog) =>
            {
                return ( dialog.DialogueType == type );
            } );

            return result.Count;
        }

        /// <summary>
        /// typeダイアログのリストの末尾の要素を返す
        /// </summary>
        public DialogueBase GetLastItemInList( DialogType type = DialogType.Standard )
        {
            var result = currentDialogs.FindAll( (DialogueBase dialog) =>
            {
                return ( dialog.DialogueType == type );
            } );

            // LastOrDefault gives null when none match; otherwise the most recently registered
            // dialogue of the type, the one the popups let take input.
            return result.LastOrDefault();
        }
        #endregion

        #region [public create methods]
        /// <summary>
        /// 横並びの2つのボタンが設置されたダイアログを追加
        /// </summary>
        public void CreateHorizontalDialog( string msg, string buttonLeft, string buttonRight,
                                            int defaultIndex, System.Action<int> callback,
                                            Vector3 pos, Timing timing = Timing.NoWait )
        {
            var element = new DialogueElement();
            element.MessageText = msg;
            // Buttons are added left then right; the confirmation callback in
            // DialoguePopupPlantInfo treats 0 as the left one.
            element.AddDialogueButton( buttonLeft );
            element.AddDialogueButton( buttonRight );
            element.DefaultIndex = defaultIndex;
            element.Prefab = horizontalDialogBox;
            element.SetOnEnterCallback( callback );
            element.DialoguePosition = pos;

            SetDialogue( element, timing );
        }

        /// <summary>
        /// 肥料使用確認のダイアログを追加
        /// </summary>
        public void CreateUseDragonManureDialog( string msg, string buttonLeft, string buttonRight,
                                            int defaultIndex, System.Action<int> callback,
                                            Vector3 pos, Timing timing = Timing.NoWait )
        {
            var element = new DialogueElement();
            element.MessageText = msg;
            element.AddDialogueButton( buttonLeft );
            element.AddDialogueButton( buttonRight );
            element.DefaultIndex = defaultIndex;
            // Same layout as CreateHorizontalDialog but with the manure prefab;
            // DialoguePopupPlantInfo calls this with ForceNoWait because its own Standard dialogue
            // stays registered, so NoWait would leave the confirmation queued.
            element.Prefab = useDragonManureDialogBox;
            element.SetOnEnterCallback( callback );
            element.DialoguePosition = pos;

            SetDialogue( element, timing );
        }

        /// <summary>
        /// Ruleダイアログなど、メッセージウィンドウ型ダイアログを追加
        /// </summary>
        public void CreateMsgPopup( GameObject prefab, string msg, Vector3 pos, System.Action<int> callback, Timing timing = Timing.NoWait )
        {
            var element = new DialogueElement();
            element.MessageText = msg;
            element.Prefab = prefab;
            element.SetOnEnterCallback( callback );
            element.DialoguePosition = pos;

            SetDialogue( element, timing );
        }

        public void CreateErrorMsgPopup( string msg, Vector3 pos, System.Action<int> callback, Timing timing = Timing.NoWait )
        {
            var element = new DialogueElement();
            element.MessageText = msg;
            element.Prefab = errMsgDialog;
            element.SetOnEnterCallback( callback );
            element.DialoguePosition = pos;

            SetDialogue( element, timing );
        }

        /// <summary>
        /// 文字入力欄が設置されたダイアログを追加
        /// </summary>
        public void CreateTextInputPopup( string msg, string buttonText, System.Action<int> callback,
                                          string defaultText, int characterLimit, string placeHolderText, TextInputResult result,
                                          Timing timing = Timing.NoWait )
        {

            // DialogueElementTextInput carries the input settings and the result holder with the
            // element; the single button at index 0 is the default, and no position is set.
            var element = new DialogueElementTextInput();
            element.MessageText = msg;
            element.AddDialogueButton( buttonText );
            element.DefaultIndex = 0;
            element.Prefab = textInputPopup;
            element.SetOnEnterCallback( callback );
            element.defaultText = defaultText;
            element.characterLimit = characterLimit; 
            element.placeHolderText = placeHolderText;
            element.result = result;

            SetDialogue( element, timing );
        }

        /// <summary>
        /// Tipsダイアログを追加
        /// </summary>
        public void CreateTipsDialog( string textID, System.Action<int> callback, Timing timing = Timing.NoWait )
        {
            // Tips carry only a help ID and a callback; no message text or position is set here.
            TipsDialogueElement element = new TipsDialogueElement();
            element.Prefab = tipsDialog;
            element.helpID = textID;
            element.SetOnEnterCallback( callback );
            
            SetDialogue( element, timing );
        }

        /// <summary>
        /// 通知ダイアログを追加
        /// </summary>
        public void CreateNotificationDialog( DialogueElement element, Timing timing = Timing.NoWait )
        {
            // The only builder that routes into the Notification queue; the element should be a
            // DialogueNotificationElement, because DialogueNotification casts it with as and reads
            // its fields without a null check.
            element.Prefab = notificationDialog;
            SetDialogue( element, timing, DialogType.Notification );
        }

        public void CreateRestorationDialog( DialogueElement element, Timing timing = Timing.NoWait )
        {
            // Caller-built elements only get a prefab here and go to the Standard queue, as in the
            // two methods below.
            element.Prefab = restorationDialog;
            SetDialogue( element, timing );
        }

        public void CreateStoryChoiceDialog( DialogueElement element, Timing timing = Timing.NoWait )
        {
            element.Prefab = storyChoiceDialog;
            SetDialogue( element, timing );
        }

        /// <summary>
        /// ウィンドウ内に表示したいテキストが1つのダイアログを追加
        /// </summary>
        public void CreateSingleMsgDialog( DialogueElement element, Timing timing = Timing.NoWait )
        {
            element.Prefab = singleMsgDialogBox;
            SetDialogue( element, timing );
        }
        #endregion
    }
}
