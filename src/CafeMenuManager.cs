/*
 * Drives the cafe menu scene's input each frame. Start initializes the menu controller and marks
 * the scene as an overlay UI with background blur. Update ignores input while a standard dialogue
 * is open, and otherwise either closes the used-food detail on Cancel or handles the list.
 * Choosing a dish disables this component until the change view calls OnClosedCallback, which
 * re-enables it and reinitializes the menu.
 */
using System;
using UnityEngine;
using YarnSpinnerForDND;

namespace BRIMELIN
{
    public class CafeMenuManager : MonoBehaviour
    {
        [SerializeField]
        private CafeMenuController cafeMenu;

        private readonly string ParentID = string.Empty;

        #region MonoBehaviourMethod

        private void Start()
        {
            cafeMenu.InitCafeMenu(ParentID);
            // メニュー管理用シーンとして扱う
            SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = true;
            SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(true);
        }

        private void Update()
        {
            // Input is ignored entirely while any standard dialogue is open.
            if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) != 0)
            {
                return;
            }

            bool isVisibleUseFoodDetail = cafeMenu.UseFoodDetail.gameObject.activeInHierarchy;
            if (isVisibleUseFoodDetail)
            {
                if (InputHelper.GetButtonDown(InputAlias.Cancel))
                {
                    cafeMenu.SetUseFoodDetail(false);
                }
            }
            else
            {
                ListUpdate();
            }
        }

        #endregion

        #region PrivateMethod

        private void ListUpdate()
        {
            bool isUpdated = false;

            // isUpdated is never set, so the body runs once per frame. Each break ends the frame's
            // handling after the first matching action, checked in the order Cancel, Decide or
            // click, InfoAndRemove, Sort, then list movement.
            do
            {
                if (InputHelper.GetButtonDown(InputAlias.Cancel))
                {
                    // シーンから抜ける
                    SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
                    SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(false);
                    // The overlay flag and blur are cleared before the scene is removed, undoing
                    // what Start set.
                    SceneSequencer.RemoveScene(gameObject.scene.path);
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
                    break;
                }

                if (InputHelper.GetButtonDown(InputAlias.Decide) || cafeMenu.MouseClickOnSelectButton())
                {
                    // レシピリスト登録画面へ
                    enabled = false;
                    // Update stops while the change view is open; OnClosedCallback is passed so
                    // the view can restore it.
                    cafeMenu.SetChangeViewVisible(OnClosedCallback);
                    break;
                }

                if (InputHelper.GetButtonDown(InputAlias.InfoAndRemove))
                {
                    // 詳細表示を有効にする
                    cafeMenu.SetUseFoodDetail(true);
                    break;
                }

                if (InputHelper.GetButtonDown(InputAlias.Sort))
                {
                    // 削除してよいかのダイアログを表示する
                    cafeMenu.SetRemoveDialog();
                    break;
                }

                // リストの入力受付
                InputHelper.Vertical.Update();
                InputHelper.Horizontal.Update();
                // Both axes are updated first so the list reads this frame's input.
                cafeMenu.ListUpdate();
            }
            while (isUpdated);
        }

        #endregion

        #region DelegateMethod

        // シーン遷移後に呼ばれる
        private void OnClosedCallback()
        {
            // Reinitializes so the list shows the dishes as changed in the change view.
            enabled = true;
            cafeMenu.InitCafeMenu(ParentID);
        }

        #endregion
    }
}
