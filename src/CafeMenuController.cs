/*
 * Runs the cafe menu screen: the list of menu slots, the review list and chef comment for the
 * selected slot, the dish counter, and the removal dialog. InitCafeMenu sets everything up and
 * fills the shared canvas. After that, ListUpdate moves the cursor and refreshes the reviews and
 * chef comment whenever the selection changes. SetChangeViewVisible hands control to
 * CafeMenuChanger, which reads CommonCanvas and UseFoodDetail from this class. Removal is allowed
 * only while the list holds more than one item, and the same check decides which control guide key
 * is shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{

    public class CafeMenuController : MonoBehaviour
    {
        [SerializeField]
        LocalizedTextReference textReference;

        // 共通UI
        [SerializeField]
        MenuCommonCanvasSetter commonCanvas;

        // カフェメニュー
        [SerializeField]
        CafeMenuList cafeMenuList;
        // メニューのアイコン
        [SerializeField]
        Sprite cafeMenuIcon;
        // カフェメニューチェンジャー
        [SerializeField]
        CafeMenuChanger cafeMenuChanger;
        // メニューの登録数
        [SerializeField]
        Text cafeMenuCounter;

        // ダイアログのプレハブ
        [SerializeField]
        GameObject dialogPrefab;

        // ゲーム料理シート
        [SerializeField]
        MenuUseFoodsDetail useFoodDetail;
        // シェフの感想
        [SerializeField]
        GameObject chefComment;
        // 料理の感想リスト
        [SerializeField]
        MenuReviewList reviewList;

        /// <summary>
        /// Found inside chefComment on first use, as holderChef is.
        /// </summary>
        Text chefCommentText;
        /// <summary>
        /// Control guide keys: DefaultKey while removal is allowed, DisableRemoveKey when
        /// IsRemoveEnable is false.
        /// </summary>
        static readonly string DefaultKey = "CafeMenuDefault";
        static readonly string DisableRemoveKey = "CafeMenuDisableRemove";

        // シェフのコメント
        ProgressRangeHolder holderChef;

        public CafeMenuChanger MenuChanger { get { return this.cafeMenuChanger; } }
        public MenuUseFoodsDetail UseFoodDetail { get { return useFoodDetail; } }
        public MenuCommonCanvasSetter CommonCanvas { get { return commonCanvas; } }


        public void InitCafeMenu(string parentID)
        {
            cafeMenuList.CursorController.ResumeAnimation();
            cafeMenuList.gameObject.SetActive(true);
            cafeMenuList.ScrollBar.gameObject.SetActive(true);
            // InitList must run before GetSelectedDish, so the reviews are built from the rebuilt
            // list.
            cafeMenuList.InitList();
            reviewList.UpdateReview(cafeMenuList.GetSelectedDish());
            reviewList.InitList();
            reviewList.gameObject.SetActive(true);
            UpdateDishCount();
            SetChefComment();
            SetCommonCanvas(commonCanvas, cafeMenuIcon, parentID);
        }

        public void SetChangeViewVisible(System.Action callback)
        {
            // Close here only hides the reviews and chef comment. The menu list stays visible
            // behind the changer, with its cursor paused and scroll bar hidden.
            Close();
            cafeMenuChanger.SetChangerActive(this, callback);
            cafeMenuList.CursorController.PauseAnimation();
            cafeMenuList.ScrollBar.gameObject.SetActive(false);
            // 決定SEを再生
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                SEPlayer.Channel.kStandard,
                SEPlayer.Key.kDecideMenuContents);
        }

        public void SetUseFoodDetail(bool isSetActive)
        {
            // 詳細を有効に
            if (isSetActive)
            {
                // An empty slot opens no detail sheet and plays no sound.
                if (!cafeMenuList.IsSelectEmpty())
                {
                    useFoodDetail.gameObject.SetActive(true);
                    useFoodDetail.SetInfo(cafeMenuList.GetSelectedDish());
                    commonCanvas.InputUIChanger.SetControllerUIs("UseFoodDetail");

                    // 決定SEを再生
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kDecideMenuContents);
                }
            }
            // 詳細を無効に
            else
            {
                useFoodDetail.gameObject.SetActive(false);
                // Restores the guide that matches whether removal is currently allowed.
                string key = !IsRemoveEnable() ? DisableRemoveKey : DefaultKey;
                commonCanvas.InputUIChanger.SetControllerUIs(key);
                // キャンセルSEを再生
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kCancelMenuContents);
            }
        }

        public void SetRemoveDialog()
        {
            // No dialog opens for an empty slot, or when one item or none remains.
            if (cafeMenuList.IsSelectEmpty())
            {
                return;
            }

            if (!IsRemoveEnable())
            {
                return;
            }
            CreateRemoveCheckDialog();
            cafeMenuList.CursorController.PauseAnimation();
            commonCanvas.InputUIChanger.SetControllerUIs("CafeMenuDialog");
        }

        // ボタンが押されたか確認
        public bool MouseClickOnSelectButton()
        {
            return cafeMenuList.MouseClickOnSelectButton();
        }

        // リスト更新
        public void ListUpdate()
        {
            // Handles one input per frame, vertical first. Unlike CafeMenuChanger.ListUpdate, this
            // method does not call Update on the InputHelper axes. Every move that succeeds
            // refreshes the reviews and chef comment for the new selection.
            if (InputHelper.Vertical.PressedInterval())
            {
                if (cafeMenuList.UpdateListVertical())
                {
                    reviewList.UpdateReview(cafeMenuList.GetSelectedDish());
                    SetChefComment();
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
            }
            else if (InputHelper.Horizontal.PressedInterval())
            {
                if (cafeMenuList.UpdateListHorizontal())
                {
                    reviewList.UpdateReview(cafeMenuList.GetSelectedDish());
                    SetChefComment();
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
            }
            else if (cafeMenuList.UpdateMouseOverlapCursorIndex(false))
            {
                reviewList.UpdateReview(cafeMenuList.GetSelectedDish());
                SetChefComment();
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
            else if (cafeMenuList.UpdateScrollBarClick())
            {
                reviewList.UpdateReview(cafeMenuList.GetSelectedDish());
                SetChefComment();
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                    SEPlayer.Channel.kStandard,
                    SEPlayer.Key.kMoveMenuCursor);
            }
        }

        /// <summary>
        /// The parameters shadow the fields of the same names. The subtitle is switched on only for
        /// a non-empty parentID; otherwise it is left as it was.
        /// </summary>
        void SetCommonCanvas(
            MenuCommonCanvasSetter commonCanvas, Sprite cafeMenuIcon, string parentID)
        {
            // タイトルの有効化
            commonCanvas.MainTitle.gameObject.SetActive(true);
            commonCanvas.MainTitle.SetTextID("CafeMenu_Title");
            // 親のタイトルがあるなら有効に
            if (!string.IsNullOrEmpty(parentID))
            {
                commonCanvas.SubTitle.gameObject.SetActive(true);
                commonCanvas.SubTitle.SetTextID(parentID);
            }
            // アイコンを有効に
            commonCanvas.MenuIcon.gameObject.SetActive(true);
            commonCanvas.MenuIcon.sprite = cafeMenuIcon;
            commonCanvas.MenuIcon.SetNativeSize();
            // 操作説明を入れ替え
            string key = !IsRemoveEnable() ? DisableRemoveKey : DefaultKey;
            commonCanvas.InputUIChanger.SetControllerUIs(key);
        }

        // 料理数更新
        void UpdateDishCount()
        {
            int count = cafeMenuList.ItemInfoList.Count;
            int maxCount = SingletonMonoBehaviour<CafeMenu>.Instance.Length;

            textReference.TextID = "CafeMenu_Header11";
            string text = LocalizedTextRepository.Find(textReference);
            // The localized format gets count and CafeMenu.Length as its first and second
            // arguments. For example, 3 listed items and a length of 5 fill in 3 and 5.
            cafeMenuCounter.text = string.Format(text, count, maxCount);
        }

        void Close()
        {
            reviewList.gameObject.SetActive(false);
            chefComment.SetActive(false);
        }

        // カフェメニューからレシピを消す時のダイアログを出す
        void CreateRemoveCheckDialog()
        {
            textReference.TextID = "CafeMenu_Dialogue04";
            string message = LocalizedTextRepository.Find(textReference);
            textReference.TextID = "CafeMenu_Dialogue05";
            string okText = LocalizedTextRepository.Find(textReference);
            textReference.TextID = "CafeMenu_Dialogue06";
            string ngText = LocalizedTextRepository.Find(textReference);

            DialogueElement element = new DialogueElement();
            element.MessageText = message;
            element.AddDialogueButton(okText);
            element.AddDialogueButton(ngText);
            // Opens on the second button, the cancel text, so confirming at once does not remove
            // the dish.
            element.DefaultIndex = 1;
            element.Prefab = dialogPrefab;
            element.SetOnEnterCallback(RemoveDishCallBack);
            SingletonMonoBehaviour<DialogueManager>.Instance.SetDialogue(element, DialogueManager.Timing.NoWait, DialogueManager.DialogType.Standard);
        }

        /// <summary>
        /// Button 0 is the OK text, added first; any other index removes nothing. In every case the
        /// cursor resumes and the guide is recomputed, since a removal can leave a single item and
        /// disable removal.
        /// </summary>
        void RemoveDishCallBack(int buttonIndex)
        {
            // はいが選択されていなかったら
            if (buttonIndex != 0)
            {
                // 何もしない
            }
            else
            {
                RemoveDish();
            }
            cafeMenuList.CursorController.ResumeAnimation();
            string key = !IsRemoveEnable() ? DisableRemoveKey : DefaultKey;
            commonCanvas.InputUIChanger.SetControllerUIs(key);
        }

        void RemoveDish()
        {
            // SetDish with null empties the selected slot. The reviews, counter and chef comment
            // are then refreshed for that slot.
            cafeMenuList.SetDish(null, false);
            reviewList.UpdateReview(cafeMenuList.GetSelectedDish());
            UpdateDishCount();
            SetChefComment();
        }

        void SetChefComment()
        {
            if (holderChef == null)
            {
                holderChef = chefComment.GetComponent<ProgressRangeHolder>();
            }

            // The comment is hidden whenever the main progress falls outside the range held on the
            // chefComment object.
            if (!MainProgressCheckerMulti.CheckWithin(holderChef))
            {
                chefComment.SetActive(false);
                return;
            }
            chefComment.SetActive(true);

            if (chefCommentText == null)
            {
                chefCommentText = chefComment.GetComponentInChildren<Text>();
            }

            var currentDish = cafeMenuList.GetSelectedDish();
            string message = SingletonMonoBehaviour<CookingServiceChef>.Instance.GetMenuComment(currentDish);
            chefCommentText.text = message;
        }

        bool IsRemoveEnable()
        {
            // A count of 1 or 0 returns false, which blocks SetRemoveDialog and switches the guide
            // to DisableRemoveKey.
            return cafeMenuList.ItemInfoList.Count > 1;
        }
    }
}
