/*
 * Runs the cafe menu's top page, a vertical list of buttons that each open another scene. Start
 * sets the shared header, shows the canvas, hides buttons outside the current progress range and
 * places the cursor. Update closes the page on Cancel, swaps it for the selected scene on Decide,
 * and moves between visible buttons on vertical input. The selection is static, so it survives
 * reloading this scene and is reset only on Cancel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
    public class CafeMenuTopManager : MonoBehaviour
    {
        [SerializeField]
        private MenuCommonCanvasSetter commonCanvas;

        [SerializeField]
        private MenuCursorController cursor;

        [SerializeField]
        private GUIAnimationManager guiAnimManager;

        [SerializeField]
        private Sprite menuIcon;

        [SerializeField]
        private GameObject[] canvasParts;

        /// <summary>
        /// Parallel to scenePaths: button i opens scenePaths[i].
        /// </summary>
        [SerializeField]
        private ColorButton[] buttons;

        //　移動先シーンパス
        [SerializeField, Scene]
        private string[] scenePaths;

        // 現在選択しているボタン番号
        private static int currentIndex = 0;

        #region MonoBehaviourMethod

        private void Start()
        {
            // アイコン、キャプション、入力UIの設定
            commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuTopPage");
            commonCanvas.MenuIcon.gameObject.SetActive(true);
            commonCanvas.MenuIcon.sprite = menuIcon;
            commonCanvas.MainTitle.gameObject.SetActive(true);
            commonCanvas.MainTitle.SetTextID("CafeMenuTop_Title");
            commonCanvas.SubTitle.gameObject.SetActive(false);

            // When arriving from another overlay menu, the parts are shown at once instead of
            // playing the show animation.
            if (!SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene)
            {
                guiAnimManager.ShowAll();
            }
            else
            {
                foreach (var canvas in canvasParts)
                {
                    canvas.SetActive(true);
                }
            }

            // currentIndex keeps its value from the last visit, so the cursor returns to the
            // button chosen before.
            CheckProgress();
            SetCursorPos();
            UpdateButton();

            // メニュー管理用シーンとして扱う
            SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = true;
            // The overlay flag is set only after the check above, so that check reflects how this
            // scene was entered.
            SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(true);
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kOpenMenu);
        }

        private void Update()
        {
            // The vertical axis is updated first so PressedInterval below sees this frame's input.
            InputHelper.Vertical.Update();

            //　入力に応じて状態を変更する
            if (InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                // リセット
                currentIndex = 0;

                // シーンを終了
                SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
                SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(false);
                var scene = gameObject.scene;
                SceneSequencer.RemoveScene(scene.path);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCloseMenu);
            }
            else if (InputHelper.GetButtonDown(InputAlias.Decide))
            {
                // 今の画面を削除
                SceneSequencer.RemoveScene(gameObject.scene.path);

                // 次の画面を登録
                SceneSequencer.AddScene(scenePaths[currentIndex]);
                // Unlike Cancel, Decide leaves the overlay flag and blur set for the scene that
                // opens next.
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
            }
            else if (InputHelper.Vertical.PressedInterval())
            {
                // スティックやキーによる方向性を取る
                float value = InputHelper.Vertical.Current;

                // Positive input moves up (index minus one) and negative input moves down. The
                // index wraps with (i + length) % length, so moving up from 0 with four buttons
                // gives 3, and the step repeats past hidden buttons.
                int length = buttons.Length;
                do
                {
                    // 移動量を決めて移動
                    int move = (value >= 0.0f) ? --currentIndex : ++currentIndex;
                    currentIndex = move;
                    // ループで移動
                    currentIndex = (currentIndex + length) % length;

                    // 対象ボタンがアクティブになるまでループ
                } while (!buttons[currentIndex].gameObject.activeInHierarchy);

                SetCursorPos();
                UpdateButton();

                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
            }
        }

        #endregion

        #region PrivateMethod

        // カーソルの位置を更新
        private void SetCursorPos()
        {
            // The cursor is moved to the button's local position.
            Vector3 targetPos = buttons[currentIndex].RectTransform.localPosition;
            cursor.SetPos(targetPos, true);
        }

        // ボタンの文字色を選んでるかどうかで変更する
        private void UpdateButton()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // Only the button at currentIndex is shown selected.
                buttons[i].Select(i == currentIndex);
            }
        }

        private void CheckProgress()
        {
            foreach (var button in buttons)
            {
                var progress = button.gameObject.GetComponent<ProgressRangeHolder>();

                // Buttons outside the range in their ProgressRangeHolder are deactivated, which
                // also removes them from cursor movement.
                if (!MainProgressCheckerMulti.CheckWithin(progress))
                {
                    button.gameObject.SetActive(false);
                }
            }
        }

        #endregion
    }
}
