/*
 * Runs the food-list screen of the main menu. When enabled it shows its UI, checks whether
 * progress is inside the range held by progressHolder, sets the shared titles and icon, and
 * initializes the food list. Each frame Update handles one input: a category change, a sort, a
 * cursor move or a confirm dialog, and it does nothing while a standard dialogue is open.
 * Confirming an item while progress is outside the range opens a dialog whose callback may throw
 * the item and then restores the navigation UI. Cancel hands control back to MainMenuListManager
 * by reactivating it and hiding this screen.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BRIMELIN
{
    /// <summary>
    /// 食べ物リスト画面を扱うクラス
    /// </summary>
    public class MainMenuFoodListManager : MonoBehaviour
    {
        /// <summary>
        /// Reactivated on cancel so the main menu takes over input again.
        /// </summary>
        [SerializeField] private MainMenuListManager mainMenuManager;
        [SerializeField] private GameObject menuFoodObj;

        [SerializeField] private MenuCommonCanvasSetter commonCanvas;
        [SerializeField] private Sprite menuIcon;

        [FormerlySerializedAs("playerFoodList")] [SerializeField] private MenuItemFoodList itemFoodList;
        
        /// <summary>
        /// Shared reference whose TextID is overwritten in CreateDialogue before each lookup.
        /// </summary>
        [SerializeField] private LocalizedTextReference textReference;
        [SerializeField] private MenuCategoryChanger categoryChanger;

        /// <summary>
        /// Navigation UI names chosen by SetNavi: this one when progress is outside the range, the
        /// limited one below when it is inside.
        /// </summary>
        [SerializeField] private string naviNameDefault = string.Empty;
        [SerializeField] private string naviNameLimited = string.Empty;
        
        [SerializeField] private ProgressRangeHolder progressHolder;

        private DialogueManager dialogueManager; // ダイアログの管理マネージャー
        /// <summary>
        /// Set on each OnEnable; while true, confirming an item opens no dialog.
        /// </summary>
        private bool isWithinLimit;                         // 進行度が範囲内かのフラグ

        /// <summary>
        /// シーン遷移したときの処理
        /// </summary>
        private void OnEnable()
        {
            // オブジェクトを表示する
            this.menuFoodObj.SetActive(true);
            // Evaluated on every enable, so a progress change takes effect the next time the
            // screen opens; SetNavi reads it and therefore runs after.
            this.isWithinLimit = MainProgressCheckerMulti.CheckWithin(this.progressHolder);
            this.SetNavi();
            
            // メニューの共通UIをセットする。
            this.commonCanvas.MainTitle.gameObject.SetActive(true);
            this.commonCanvas.MainTitle.SetTextID("MainMenuFood_Title");
            this.commonCanvas.SubTitle.gameObject.SetActive(true);
            this.commonCanvas.SubTitle.SetTextID("MainMenuFood_Parent");
            this.commonCanvas.MenuIcon.enabled = true;
            this.commonCanvas.MenuIcon.sprite = menuIcon;
            this.commonCanvas.MenuIcon.SetNativeSize();

            // ダイアログマネージャーインスタンス取得
            if(this.dialogueManager == false)
            {
                // Fetched and cached here because Update dereferences it every frame, starting
                // with the first one.
                this.dialogueManager = DialogueManager.Instance;
            }
            
            // リストの初期化
            this.itemFoodList.Initialize();
            // カテゴリの初期化
            this.categoryChanger.ChangeCategoryFood(this.itemFoodList, 0);

        }

        /// <summary>
        /// フレームごとの処理
        /// </summary>
        private void Update()
        {
            // 会話フラグ
            if (this.dialogueManager.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) != 0)
            {
                // While a standard dialogue is open it owns input, so the list ignores every key
                // and click this frame.
                return;
            }

            // キャンセルボタンが押された時
            if (InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                // メニューに戻る
                this.mainMenuManager.SetMainMenuActive(true);
                // Both the list object and this component are hidden, so Update stops running
                // until the screen is enabled again.
                this.menuFoodObj.SetActive(false);
                this.gameObject.SetActive(false);
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
            }
            else if(InputHelper.PageRightDown())
            {
                // 次のカテゴリ
                this.categoryChanger.ChangeCategoryFood(this.itemFoodList, 1);
                // The category change above passes offset +1; page-left passes -1 and OnEnable
                // passes 0.
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
            else if(InputHelper.PageLeftDown())
            {
                // 前のカテゴリ
                this.categoryChanger.ChangeCategoryFood(this.itemFoodList, -1);
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
            else if(this.categoryChanger.UpdateClickChangeCategoryFood(this.itemFoodList))
            {
                // カテゴリの更新がクリックで発生するとき
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
            else if (this.itemFoodList.ItemInfoList.Count > 0)
            {
                // 決定ボタンが押された時もしくは、ボタンクリック
                if (InputHelper.GetButtonDown(InputAlias.Decide) || this.itemFoodList.MouseClickOnSelectButton())
                {
                    // 進行度チェック
                    if (this.isWithinLimit == false)
                    {
                        //会話の作成
                        this.CreateDialogue();
                    }

                }
                else if (InputHelper.GetButtonDown(InputAlias.Sort))
                {
                    // ソート
                    this.itemFoodList.SortItems(1, true);
                    // Sorting is reachable only with a non-empty list, because this whole branch
                    // requires ItemInfoList.Count > 0.
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                }
                else
                {
                    // Both axes are updated on frames that reach this branch, so PressedInterval
                    // can time key repeat; frames that return early or take another branch skip
                    // the update.
                    InputHelper.Vertical.Update();
                    InputHelper.Horizontal.Update();
                    // 縦入力
                    if (InputHelper.Vertical.PressedInterval())
                    {
                        // Vertical input wins over horizontal on the same frame because of the
                        // else-if chain.
                        this.itemFoodList.UpdateListVertical();
                        SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                    }
                    // 横入力
                    else if (InputHelper.Horizontal.PressedInterval())
                    {
                        this.itemFoodList.UpdateListHorizontal();
                        SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                    }
                    // マウスが他のオブジェクトと重なった時
                    else if (this.itemFoodList.UpdateMouseOverlapCursorIndex())
                    {
                        // The sound plays only when UpdateMouseOverlapCursorIndex reports that the
                        // hover moved the cursor.
                        SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                    }
                    // スクロールバー上でのクリック
                    else if (this.itemFoodList.UpdateScrollBarClick())
                    {
                        SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                    }
                }
            }
        }


        /// <summary>
        /// 会話の作成処理
        /// </summary>
        private void CreateDialogue()
        {
            // Reached only after a confirm with a non-empty list while isWithinLimit is false.
            int currentIndex = this.itemFoodList.CurrentListIndex;
            int listCount = this.itemFoodList.ItemInfoList.Count;
            
            // Guards against a cursor past the end, e.g. index 3 in a list of 3 items, in which
            // case no dialog is created.
            if (currentIndex < listCount)
            {
                // UIの表示を変更する
                this.commonCanvas.InputUIChanger.SetControllerUIs("MainFoodList");
                // 会話中の選択肢を作る
                DialogueElement dialogueElement = 
                    new DialogueElement();
                // The shared text reference is pointed at the dialog text ID before Find resolves
                // the localized button label.
                this.textReference.TextID = "MainMenuFood_DialogText";
                string                                  text              =
                    LocalizedTextRepository.Find(this.textReference);
                dialogueElement.AddDialogueButton (text); // テキストセット
                

                // SpriteName picks the window sprite, and SetOnEnterCallback routes the chosen
                // button index to DialogueCallback.
                dialogueElement.SpriteName = "MainMenuSubWindow_1";
                dialogueElement.SetOnEnterCallback(this.DialogueCallback);

                // メッセージボックの位置調整
                var messageBoxPos = new Vector3(this.itemFoodList.WidthInterval / 2 + 240f,0,0);
                // The box sits to the right of the cursor: with a WidthInterval of 200 the offset
                // is 200 / 2 + 240 = 340 on x and 0 on y.
                dialogueElement.DialoguePosition = this.itemFoodList.CursorAnchoredPos() + messageBoxPos;
                
                // Registered as a Standard dialogue, which is the type Update counts when it
                // suspends list input.
                this.dialogueManager.SetDialogue(dialogueElement,
                    DialogueManager.Timing.NoWait,
                    DialogueManager.DialogType.Standard);
                
            }
        }
        
        /// <summary>
        /// コールバック
        /// </summary>
        /// <param name="buttonIndex"></param>
        private void DialogueCallback(int buttonIndex)
        {
            // Index 0 throws the selected item; every other index, 1 included, only falls through
            // to SetNavi.
            switch (buttonIndex)
            {
            case 0:
                // きゅーひる！ボタン
                this.itemFoodList.ThrowItem();
                break;
            case 1:
                // やめるボタン
                break;
            default:
                break;
            }
            // UIの表示を戻す
            this.SetNavi();
        }

        /// <summary>
        /// Applies the navigation layout chosen by isWithinLimit; runs on enable and after each
        /// dialog to replace the MainFoodList layout that CreateDialogue set.
        /// </summary>
        private void SetNavi()
        {
            string uiName = !this.isWithinLimit ? this.naviNameDefault : this.naviNameLimited;
            this.commonCanvas.InputUIChanger.SetControllerUIs(uiName);
        }
    }
}
