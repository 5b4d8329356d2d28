/*
 * Drives the view where the player picks a recently made dish to put into the currently selected
 * cafe menu slot. CafeMenuController opens it through SetChangerActive, passing itself for the
 * shared canvas and detail sheet, plus a callback that Close invokes when the view ends. Each
 * frame, Update yields to any open standard dialog and to the detail sheet; otherwise ListUpdate
 * handles one input. Choosing a dish asks for confirmation when the slot already holds one, and
 * shows a second dialog when the same recipe is already on the menu. Both dialogs pause the list
 * cursor and restore it in their callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{

    public class CafeMenuChanger : MonoBehaviour
    {
        [SerializeField]
        LocalizedTextReference textReference;

        // スクロールビュー
        [SerializeField]
        CafeMenuLatestRecipe latestRecipe;
        // ヘッダー関係
        [SerializeField]
        GameObject headerUi;
        // カフェメニュー
        [SerializeField]
        CafeMenuList cafeMenuList;

        // ダイアログのプレハブ
        [SerializeField]
        GameObject dialogPrefab;
        // メッセージのプレハブ
        [SerializeField]
        GameObject messagePrefab;

        // 共通UI
        MenuCommonCanvasSetter commonCanvas;
        CafeMenuController cafeMenuController;

        // ゲーム料理シート
        MenuUseFoodsDetail useFoodDetail;

        // ダイアログを管理しているスクリプト
        DialogueManager dialogueManager;

        /// <summary>
        /// Set on every SetChangerActive and invoked by Close, so SetChangerActive must run before
        /// Close.
        /// </summary>
        Action onClosedCallback;

        // 初期設定
        public void SetChangerActive(CafeMenuController cafeMenuController, Action callback)
        {
            // Activating first also triggers OnEnable, which fetches the DialogueManager that
            // Update uses.
            gameObject.SetActive(true);
            latestRecipe.gameObject.SetActive(true);
            // Rebuilds the recipe list through ChangeCategory before the view takes input.
            latestRecipe.ChangeCategory(0);
            this.cafeMenuController = cafeMenuController;
            commonCanvas = cafeMenuController.CommonCanvas;
            useFoodDetail = cafeMenuController.UseFoodDetail;
            onClosedCallback = callback;

            commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuChange");
        }

        void OnEnable()
        {
            // The manager is fetched on the first enable and reused on later ones.
            if (dialogueManager == null)
            {
                dialogueManager = SingletonMonoBehaviour<DialogueManager>.Instance;
            }
        }

        void Update()
        {
            // ダイアログで通常表示中だったら抜ける
            if (dialogueManager.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) != 0)
            {
                return;
            }

            // 詳細情報処理スキップ
            if (useFoodDetail.gameObject.activeInHierarchy)
            {
                // キャンセルボタン
                if (InputHelper.GetButtonDown(InputAlias.Cancel))
                {
                    useFoodDetail.gameObject.SetActive(false);
                    commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuChange");

                    // キャンセルSEを再生
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kCancelMenuContents);
                }
                // Returning here keeps list input from acting while the detail sheet is open; only
                // Cancel is read.
                return;
            }
            ListUpdate();
        }

        /// <summary>
        /// Handles at most one action per frame. The else-if chain gives Cancel priority, then
        /// Decide or a click, detail, sort, page right and left, tab clicks, and finally cursor
        /// movement.
        /// </summary>
        void ListUpdate()
        {
            // キャンセルボタン
            if (InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                Close();

                // キャンセルSEを再生
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kCancelMenuContents);
            }
            // 決定ボタンor画像クリック
            else if (InputHelper.GetButtonDown(InputAlias.Decide) ||
                latestRecipe.MouseClickOnSelectButton())
            {
                // カフェメニューが空かどうか
                if (!cafeMenuList.IsSelectEmpty())
                {
                    // 選択したカードが空かどうか
                    if (latestRecipe.GetSelectedDish() != null)
                    {
                        // The cafe menu slot already holds a dish, so replacing it goes through a
                        // confirmation dialog. The cursor animation stays paused until the
                        // dialog's callback resumes it.
                        CreateChangeCheckDialog();
                        this.latestRecipe.CursorController.PauseAnimation();
                        this.commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuDialog");
                    }
                }
                // 空だったら
                else
                {
                    // An empty slot is filled directly, though SetSelectedDish can still stop at
                    // the duplicate check.
                    SetSelectedDish();
                }
            }
            // 詳細表示
            else if (InputHelper.GetButtonDown(InputAlias.InfoAndRemove))
            {
                // Nothing opens when the recipe list is empty, because GetSelectedDish then
                // returns null.
                var dish = latestRecipe.GetSelectedDish();
                if (dish != null)
                {
                    useFoodDetail.gameObject.SetActive(true);
                    useFoodDetail.SetInfo(dish);
                    commonCanvas.InputUIChanger.SetControllerUIs("UseFoodDetail");

                    // 決定SEを再生
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kDecideMenuContents);
                }
            }
            // 並び替え
            else if (InputHelper.GetButtonDown(InputAlias.Sort))
            {
                // Sign 1 steps to the next sort type, and true redraws the shown items in the new
                // order.
                this.latestRecipe.Sort(1, true);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
            // ラジオボタン関係
            else if (InputHelper.PageRightDown())
            {
                latestRecipe.ChangeCategory(1);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
            else if (InputHelper.PageLeftDown())
            {
                latestRecipe.ChangeCategory(-1);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
            // クリックすると表示が変わるので
            else if (latestRecipe.UpdateClickChangeCategory())
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
            else if (latestRecipe.gameObject.activeInHierarchy)
            {
                // 何も無かったら処理を抜ける
                if (latestRecipe.ItemInfoList.Count == 0)
                {
                    // With no recipes, no cursor input is read.
                    return;
                }

                // 入力を更新
                InputHelper.Vertical.Update();
                InputHelper.Horizontal.Update();

                // 入力に応じて移動
                if (InputHelper.Vertical.PressedInterval())
                {
                    // Vertical input wins when both axes are pressed, and the move sound plays
                    // only when UpdateListVertical returns true.
                    if (latestRecipe.UpdateListVertical())
                    {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                            SEPlayer.Channel.kStandard,
                            SEPlayer.Key.kMoveMenuCursor);
                    }
                }
                else if (InputHelper.Horizontal.PressedInterval())
                {
                    if (latestRecipe.UpdateListHorizontal())
                    {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                            SEPlayer.Channel.kStandard,
                            SEPlayer.Key.kMoveMenuCursor);
                    }
                }
                else if (latestRecipe.UpdateMouseOverlapCursorIndex(false))
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
                else if (latestRecipe.UpdateScrollBarClick())
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
            }
        }

        void Close()
        {
            // Hides the list and this view before running the callback, then shows the header
            // again.
            latestRecipe.gameObject.SetActive(false);
            gameObject.SetActive(false);
            onClosedCallback();
            headerUi.SetActive(true);
        }

        void CreateChangeCheckDialog()
        {
            // textReference is reused for three lookups. Each Find reads the TextID set just
            // before it, so the order of these pairs matters.
            textReference.TextID = "CafeMenu_Dialogue07";
            string message = LocalizedTextRepository.Find(textReference);
            textReference.TextID = "CafeMenu_Dialogue05";
            string okText = LocalizedTextRepository.Find(textReference);
            textReference.TextID = "CafeMenu_Dialogue06";
            string ngText = LocalizedTextRepository.Find(textReference);

            DialogueElement element = new DialogueElement();
            element.MessageText = message;
            element.AddDialogueButton(okText);
            element.AddDialogueButton(ngText);
            // Default index 1 opens the dialog on the second button, the cancel text.
            element.DefaultIndex = 1;
            element.Prefab = dialogPrefab;
            // Runs whichever button is chosen. The cursor animation and the default control guide
            // come back, and only index 0, the first button, goes on to SetSelectedDish.
            element.SetOnEnterCallback((index) =>
            {
                this.latestRecipe.CursorController.ResumeAnimation();
                this.commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuDefault");

                if (index == 0)
                {
                    SetSelectedDish();
                }
            });
            dialogueManager.SetDialogue(element, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);
        }

        // カフェメニューに同じレシピがあったら表示する
        void CreateDuplicationMessage()
        {
            textReference.TextID = "CafeMenu_Dialogue08";
            string message = LocalizedTextRepository.Find(textReference);
            textReference.TextID = "CafeMenu_Dialogue05";
            string okText = LocalizedTextRepository.Find(textReference);
            textReference.TextID = "CafeMenu_Dialogue06";
            string ngText = LocalizedTextRepository.Find(textReference);

            DialogueElement element = new DialogueElement();
            element.MessageText = message;
            element.AddDialogueButton(okText);
            element.AddDialogueButton(ngText);
            // Unlike the replace dialog, this one opens on the first button.
            element.DefaultIndex = 0;
            element.Prefab = dialogPrefab;
            element.SetOnEnterCallback((index) =>
            {
                this.latestRecipe.CursorController.ResumeAnimation();
                this.commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuDefault");

                if (index == 0)
                {
                    // 料理を追加
                    var dish = latestRecipe.GetSelectedDish();
                    // Here SetDish gets true, unlike the plain add in SetSelectedDish. The view
                    // closes only on this choice, so the second button leaves it open.
                    cafeMenuList.SetDish(dish, true);

                    // 閉じる
                    Close();
                }
            });
            dialogueManager.SetDialogue(element, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);
        }

        void SetSelectedDish()
        {
            var dish = latestRecipe.GetSelectedDish();
            // Nothing happens when the recipe list has no selection.
            if (dish == null)
            {
                return;
            }

            // A recipe already on the cafe menu goes to the duplicate dialog instead of being
            // added right away.
            if (!cafeMenuList.IsExistSameRecipe(dish.Recipe))
            {
                cafeMenuList.SetDish(dish, false);
                Close();

                // 決定SEを再生
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kDecideMenuContents);
            }
            else
            {
                CreateDuplicationMessage();
                latestRecipe.CursorController.PauseAnimation();
                commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuDialog");
            }
        }
    }
}
