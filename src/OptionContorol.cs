/*
 * Runs a three-entry pause menu. The cursor chooses between opening another scene, returning to
 * the title, and quitting the game. Start blurs the background, locks player control, caches each
 * button's local position and registers each button's MouseOverlapMenu under the same index the
 * cursor uses. Each frame, Update lets ScenesSwitchi act on decide or cancel for the current
 * PointCount, then lets ButtonSelect move the cursor by vertical input or mouse hover. Title and
 * quit go through yes/no dialogs, and Update does nothing while a standard dialog is open or once
 * quitting has been confirmed.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class OptionContorol : MonoBehaviour
    {
        [SerializeField]
        private GameObject Cursor;
        [SerializeField]
        private Image optionButtom;
        [SerializeField]
        private Image titleBackButton;
        [SerializeField]
        private Image gameExitButton;
        [SerializeField]
        private Sprite[] buttonSprite;

        [SerializeField]
        private NaviFlameUI naviFlameUI;
        [SerializeField]
        private MenuControllerKey keySetDefault;

        [SerializeField]
        private LocalizedTextReference textReference;
        [SerializeField]
        private LocalizedTextReference textReferenceSteam;
        /// <summary>
        /// Only the first entry is used: it is the scene loaded in place of this one when the first
        /// button is decided.
        /// </summary>
        [SerializeField, Scene]
        private string[] scenePaths;

        /// <summary>
        /// Button positions indexed 0 option, 1 title back, 2 game exit. Its length of 3 sets the
        /// wrap bounds in ButtonSelect, and the mouse selector and SetSprite use the same indices.
        /// </summary>
        private Vector3[] CursorPoint;
        /// <summary>
        /// Selected index into CursorPoint. ButtonSelect keeps it within 0 to 2, and ScenesSwitchi
        /// reads it to choose the action.
        /// </summary>
        private int PointCount = 0;

        private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

        readonly string DialogTextID = "MenuPause_Message01";

        /// <summary>
        /// Set once the quit dialog is confirmed, so Update ignores all input during the fade
        /// before Application.Quit.
        /// </summary>
        bool gameQuit = false;

        void Start()
        {
            naviFlameUI.SetNavi(keySetDefault);

            if (!MenuBlurController.IsNullInstance)
            {
                MenuBlurController.Instance.BlurEffect(true);
            }
            // Player input stays locked while the menu is open, and the cancel path in
            // ScenesSwitchi restores it.
            PlayerController.ActiveInstance.IsEnableControll = false;

            CursorPoint = new Vector3[3];

            //  タイトルメニューの座標	    
            CursorPoint[0] = optionButtom.rectTransform.localPosition;
            CursorPoint[1] = titleBackButton.rectTransform.localPosition;
            CursorPoint[2] = gameExitButton.rectTransform.localPosition;

            if (this.mouseOverlapMenuCursorSelector == null)
            {
                this.mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
            }
            // Sized to the three buttons before the Add calls. Each button is added with the index
            // of its CursorPoint entry, so a hover index and PointCount name the same button.
            this.mouseOverlapMenuCursorSelector.Resize(3);

            this.mouseOverlapMenuCursorSelector.Add(optionButtom.GetComponentInChildren<MouseOverlapMenu>(), 0);
            this.mouseOverlapMenuCursorSelector.Add(titleBackButton.GetComponentInChildren<MouseOverlapMenu>(), 1);
            this.mouseOverlapMenuCursorSelector.Add(gameExitButton.GetComponentInChildren<MouseOverlapMenu>(), 2);

            SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kOpenMenu);
        }

        void Update()
        {
            //ダイアログ表示中は処理をしない
            if (DialogueManager.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0)
            {
                return;
            }

            // After a confirmed quit the menu stays frozen until the fade completes and the
            // application exits.
            if (gameQuit)
            {
                return;
            }

            // 現在のメニュー画面を表示中の場合以下を実行
            InputHelper.Vertical.Update();
            // Decide and cancel are checked before cursor movement, so a decide acts on the
            // selection from earlier frames, not on a move made in this frame.
            ScenesSwitchi();
            ButtonSelect();
        }
        private void ScenesSwitchi()
        {
            // ボタン押下でシーン遷移させたい場所へ遷移
            if (InputHelper.GetButtonDown(InputAlias.Decide) ||
                this.mouseOverlapMenuCursorSelector.GetClickIndex() >= 0)
            {
                // A mouse click also counts as decide, but the action is chosen by PointCount,
                // which ButtonSelect sets from the hovered button.
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);

                switch (PointCount)
                {
                    case 0:
                        // Removing this scene before adding the target swaps the pause menu for
                        // the other scene instead of stacking them.
                        SceneSequencer.RemoveScene(this.gameObject.scene.path);
                        SceneSequencer.AddScene(scenePaths[0]);
                        break;
                    case 1:
                        CreateBackTitleDialog();
                        break;
                    case 2:
                        CreateGameExitDialog();
                        break;
                    default:
                        Debug.Log("PointCount OverNumBer");
                        break;
                }
            }
            else if (InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);

                // The cancel path undoes what Start did: blur off, player control back, overlay
                // flag cleared, then this scene is removed.
                if (!MenuBlurController.IsNullInstance)
                {
                    MenuBlurController.Instance.BlurEffect(false);
                }

                PlayerController.ActiveInstance.IsEnableControll = true;

                SceneSequencer.Instance.IsOverlayUIScene = false;

                SceneSequencer.RemoveScene(this.gameObject.scene.path);
            }
        }
        private void ButtonSelect()
        {
            // Read every frame; a value below 0 means no button is hovered.
            int mouseOverlapMenuCursorIndex = this.mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();

            // カーソル操作
            if (InputHelper.Vertical.PressedInterval())
            {
                // A negative vertical value moves down the list and wraps. With three entries,
                // PointCount 2 goes to 0, and a positive value at 0 goes to 2.
                if (InputHelper.Vertical.Current < 0f)
                {
                    if (PointCount < (CursorPoint.Length - 1))
                    {
                        PointCount++;
                        SetCursorPoint();
                    }
                    else
                    {
                        PointCount = 0;
                        SetCursorPoint();
                    }
                }
                else if (InputHelper.Vertical.Current > 0f)
                {
                    if (PointCount <= 0)
                    {
                        PointCount = (CursorPoint.Length - 1);
                        SetCursorPoint();
                    }
                    else
                    {
                        PointCount--;
                        SetCursorPoint();
                    }
                }

                // The move sound plays whenever the repeat interval fires.
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
            else if (0 <= mouseOverlapMenuCursorIndex &&
                     this.PointCount != mouseOverlapMenuCursorIndex)
            {
                // Hover moves the cursor only on frames with no keyboard step, and only when it
                // points at a different button, so the move sound plays once per change.
                this.PointCount = mouseOverlapMenuCursorIndex;
                SetCursorPoint();
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
        }
        private void SetCursorPoint()
        {
            // Copies a button's local position as cached in Start, so the cursor lands on the
            // button only when both share the same parent space.
            Cursor.transform.localPosition = CursorPoint[PointCount];

            SetSprite();
        }
        private void SetSprite()
        {
            // Exactly one button gets buttonSprite[1]. For example, PointCount 1 highlights
            // titleBackButton and gives the other two buttonSprite[0].
            switch (PointCount)
            {
                case 0:
                    optionButtom.sprite = buttonSprite[1];
                    titleBackButton.sprite = buttonSprite[0];
                    gameExitButton.sprite = buttonSprite[0];
                    break;
                case 1:
                    optionButtom.sprite = buttonSprite[0];
                    titleBackButton.sprite = buttonSprite[1];
                    gameExitButton.sprite = buttonSprite[0];
                    break;
                case 2:
                    optionButtom.sprite = buttonSprite[0];
                    titleBackButton.sprite = buttonSprite[0];
                    gameExitButton.sprite = buttonSprite[1];
                    break;
                default:
                    Debug.Log("PointCount OverNumBer");
                    break;
            }
        }

        private void CreateBackTitleDialog()
        {
            // Dialog result 0 is the first option (Yes). Any other result just closes the dialog
            // and leaves the menu open.
            Action<int> action = (value) =>
            {
                // はいを選択していた場合
                if (value == 0)
                {
                    // Menu blur and the overlay flag are cleared and this scene is removed before
                    // StartTitle is called.
                    MenuBlurController.Instance.BlurEffect(false);
                    SceneSequencer.Instance.IsOverlayUIScene = false;
                    SceneSequencer.RemoveScene(this.gameObject.scene.path);
                    SceneSequencer.Instance.StartTitle();
                }
            };

            // textReference is reused: each TextID assignment must come right before its Find.
            // Afterwards it is left set to the No ID, so the message ID is assigned again on every
            // call.
            textReference.TextID = DialogTextID;
            string text = LocalizedTextRepository.Find(textReference);
            textReference.TextID = "MenuDialog_Yes";
            string selectMessage0 = LocalizedTextRepository.Find(textReference);
            textReference.TextID = "MenuDialog_No";
            string selectMessage1 = LocalizedTextRepository.Find(textReference);
            // Default selection 1 places the dialog cursor on No.
            int defaultSelectNum = 1;
            DialogueManager.Instance.CreateHorizontalDialog(text, selectMessage0, selectMessage1, defaultSelectNum, action, Vector3.zero, DialogueManager.Timing.NoWait);
        }

        private void CreateGameExitDialog()
        {
            // Application.Quit runs only as the completion callback of the fade-out.
            Action action = () => Application.Quit();
            Action<int> actionFade = (value) =>
            {
                // はいを選択していた場合
                if (value == 0)
                {
                    // 遷移
                    SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut(null, action);
                    this.gameQuit = true;
                }
            };

            // Same reuse pattern as the title dialog, with textReferenceSteam: each TextID is set
            // just before its Find.
            textReferenceSteam.TextID = "MenuDialog_GameExit";
            string text = LocalizedTextRepository.Find(textReferenceSteam);
            textReferenceSteam.TextID = "MenuDialog_GameExitOK";
            string selectMessage0 = LocalizedTextRepository.Find(textReferenceSteam);
            textReferenceSteam.TextID = "MenuDialog_GameExitCancel";
            string selectMessage1 = LocalizedTextRepository.Find(textReferenceSteam);
            // The default points at the cancel option.
            int defaultSelectNum = 1;
            DialogueManager.Instance.CreateHorizontalDialog(text, selectMessage0, selectMessage1, defaultSelectNum, actionFade, Vector3.zero, DialogueManager.Timing.NoWait);
        }
    }
}
