/*
 * Drives an options menu made of a scrolling list of setting rows. OptionInitialize reads the
 * current values from OptionInfo and LocaleRepository, then sets up the labels, volume bars and
 * left/right arrow images. Each horizontal handler changes one setting in OptionInfo and redraws
 * its row, and it plays the cursor sound only when the value differs from the cached "SaveIndex"
 * field. Keyboard selection, scroll-bar clicks and mouse hover all change selectNo and scrollTop.
 * They then reuse SetCursol, UpdateScrollPosition and UpdateSpriteOption to move the cursor, tween
 * the content pivot and swap the row backgrounds.
 */
namespace BRIMELIN
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class MenuOption : MonoBehaviour
    {
        /// <summary>
        /// The declaration order gives each row index. The Language row is dropped from the visible
        /// list when only one language can be selected, and NoToPanelType accounts for that.
        /// </summary>
        public enum PanelType
        {
            MessageSpeed,
            HUD,
            BGM,
            SE,
            CameraUpDown,
            CameraRightRelt,
            CameraRotate,
            Language,
            GraphicsSettings,
            OperationCheck,
            License,
        }

        /// <summary>
        /// These values are cached from the last one shown in each row. A handler compares against
        /// its cache to decide whether the value really moved, for example when it was already at a
        /// limit.
        /// </summary>
        private int messageSpeedSaveIndex;
        private bool HUDSaveIndex;
        private float BGMSaveIndex;
        private float SESaveIndex;
        private bool cameraUpDownSaveIndex;
        private bool cameraRightLeftSaveIndex;
        private int cameraRotateSpeedSaveIndex;
        private int languageSaveIndex;

        [System.Serializable]
        public class RightLeftImage
        {
            public Image rightImage;
            public Image leftImage;
        }

        public RightLeftImage[] rightLeftImage;

        public GameObject[] Panel;

        [SerializeField]
        private GameObject cursol;

        [SerializeField]
        private RectTransform content;

        [SerializeField]
        private RectTransform scrollCenter;

        [SerializeField]
        private Image[] buttonBack;

        [SerializeField]
        private Sprite[] backSprite;

        [SerializeField]
        private LocalizedTextReference textReference;

        [SerializeField]
        private Text messageSpeedText;

        [SerializeField]
        private Text HUDText;

        [SerializeField]
        private Image BGMVolume;

        [SerializeField]
        private Image SEVolume;

        [SerializeField]
        private Text cameraUpDownText;

        [SerializeField]
        private Text cameraRightLeftText;

        [SerializeField]
        private Text cameraRotateSpeedText;

        [SerializeField]
        private float scrollAnimationTime = 0.2f;

        [SerializeField]
        protected MenuScrollBar scrollBar;

        [SerializeField]
        private Text languageText;

        [SerializeField]
        private LocalizedTextReference textReferenceLanguage;

        [SerializeField]
        private GameObject languageChangePanel;

        private bool animationCheck;
        private float PointX;
        private int scrollTop;
        /// <summary>
        /// This is the number of rows visible at once. The scroll logic treats scrollTop +
        /// (scrollMaxDisplay - 1) as the last visible row.
        /// </summary>
        private int scrollMaxDisplay = 6;
        private int scrollLength;
        private float moveRange;

        private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

        private int selectNo;
        public int SelectNo
        {
            get
            {
                return selectNo;
            }

            private set
            {
                selectNo = value;
            }
        }

        public bool IsSelectPanel(PanelType type)
        {
            return NoToPanelType(this.SelectNo) == type;
        }

        /// <summary>
        /// Maps a visible row number to a panel type by skipping Language when it is hidden. With a
        /// single language, row 7 maps to GraphicsSettings (8) and row 8 maps to OperationCheck
        /// (9).
        /// </summary>
        private PanelType NoToPanelType(int no)
        {
            if (!IsLanguageSettingSelectable() && no >= (int)PanelType.Language)
            {
                no++;
            }

            return (PanelType)no;
        }

        private void Start()
        {
        }

        /// <summary>
        /// true hides the right arrow and shows the left one, so ON values, which are chosen by
        /// pushing right, can only move left. false does the opposite.
        /// </summary>
        private void SetImageBool(int count, bool check)
        {
            if (check)
            {
                rightLeftImage[count].rightImage.enabled = false;
                rightLeftImage[count].leftImage.enabled = true;
            }
            else
            {
                rightLeftImage[count].rightImage.enabled = true;
                rightLeftImage[count].leftImage.enabled = false;
            }
        }

        /// <summary>
        /// At min only the right arrow shows, at max only the left, and both show in between. The
        /// comparison is exact, so float volumes reach the ends only through the clamp in
        /// VolumeSetup.
        /// </summary>
        private void SetImageIndex(int count, float index, int max, int min)
        {
            if (index == min)
            {
                SetImageBool(count, false);
            }
            else if (index == max)
            {
                SetImageBool(count, true);
            }
            else
            {
                rightLeftImage[count].rightImage.enabled = true;
                rightLeftImage[count].leftImage.enabled = true;
            }
        }

        /// <summary>
        /// The image indices 0–7 here are the row numbers. The later handlers pass SelectNo to the
        /// same helpers for the same rows.
        /// </summary>
        public void OptionInitialize()
        {
            int v = SingletonMonoBehaviour<OptionInfo>.Instance.MessageWaitIndex;
            messageSpeedSaveIndex = v;
            int length = SingletonMonoBehaviour<OptionInfo>.Instance.MessageWaitLevelsLength;
            SetImageIndex(0, messageSpeedSaveIndex, length - 1, 0);
            // Levels are stored from zero but the text IDs start at 1, so stored index 2 gives
            // "Option_MessageSpeed3".
            string id = string.Format("Option_MessageSpeed{0}", messageSpeedSaveIndex + 1);
            SetText(messageSpeedText, textReference.TextPath, id);

            bool isShow = SingletonMonoBehaviour<OptionInfo>.Instance.IsShowHUD;
            HUDSaveIndex = isShow;
            SetImageBool(1, HUDSaveIndex);
            id = isShow ? "Option_ON" : "Option_OFF";
            SetText(HUDText, textReference.TextPath, id);

            BGMVolume.fillAmount = SingletonMonoBehaviour<OptionInfo>.Instance.BGMVolume;
            BGMSaveIndex = SingletonMonoBehaviour<OptionInfo>.Instance.BGMVolume;
            SetImageIndex(2, BGMSaveIndex, 1, 0);

            SEVolume.fillAmount = SingletonMonoBehaviour<OptionInfo>.Instance.SEVolume;
            SESaveIndex = SingletonMonoBehaviour<OptionInfo>.Instance.SEVolume;
            SetImageIndex(3, SESaveIndex, 1, 0);

            bool v2 = SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraUDReverse;
            cameraUpDownSaveIndex = v2;
            SetImageBool(4, cameraUpDownSaveIndex);
            id = v2 ? "Option_ON" : "Option_OFF";
            SetText(cameraUpDownText, textReference.TextPath, id);

            bool v3 = SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraLRReverse;
            cameraRightLeftSaveIndex = v3;
            SetImageBool(5, cameraRightLeftSaveIndex);
            id = v3 ? "Option_ON" : "Option_OFF";
            SetText(cameraRightLeftText, textReference.TextPath, id);

            int v4 = SingletonMonoBehaviour<OptionInfo>.Instance.CameraSpeedIndex;
            cameraRotateSpeedSaveIndex = v4;
            int max = SingletonMonoBehaviour<OptionInfo>.Instance.CameraRotateSpeedLevelsLength;
            SetImageIndex(6, cameraRotateSpeedSaveIndex, max - 1, 0);
            id = string.Format("Option_CameraRotateSpeed{0}", v4 + 1);
            SetText(cameraRotateSpeedText, textReference.TextPath, id);

            // The Language row is only filled in when more than one language exists, which matches
            // the row being skipped in NoToPanelType.
            if (this.IsLanguageSettingSelectable())
            {
                int currentLanguage = SingletonMonoBehaviour<LocaleRepository>.Instance.CurrentLanguageIndex();
                languageSaveIndex = currentLanguage;
                SetImageIndex(
                    7,
                    languageSaveIndex,
                    SingletonMonoBehaviour<LocaleRepository>.Instance.SelectableLanguageLength() - 1,
                    0);
                languageText.text =
                    SingletonMonoBehaviour<LocaleRepository>.Instance.CurrentLanguageText();
            }
        }

        private bool IsLanguageSettingSelectable()
        {
            return SingletonMonoBehaviour<LocaleRepository>.Instance.SelectableLanguageLength() > 1;
        }

        public bool UpdateInput()
        {
            return false;
        }

        /// <summary>
        /// Rejects targets outside 0..scrollLength-1 and returns false without changing anything.
        /// Otherwise it selects the row and scrolls just enough to keep it visible. With 6 visible
        /// rows and scrollTop 0, selecting row 6 sets scrollTop to 1, so rows 1–6 show with the
        /// cursor on the bottom one.
        /// </summary>
        private bool UpdateSelect(int newSelectNo)
        {
            // 規定外なら下キーで選択するものがないので停止する。
            if (newSelectNo < 0)
            {
                return false;
            }

            if (newSelectNo >= scrollLength)
            {
                return false;
            }

            int oldSelectNo = SelectNo;
            SelectNo = newSelectNo;

            // 表示上部を超えたらスクロール。
            if (newSelectNo < scrollTop)
            {
                scrollTop = newSelectNo;
            }

            // 表示下部を超えたらスクロール。
            if (newSelectNo >= scrollTop + (scrollMaxDisplay - 1))
            {
                scrollTop = newSelectNo - (scrollMaxDisplay - 1);
            }

            SetCursol();
            UpdateScrollPosition();
            UpdateSpriteOption(newSelectNo, oldSelectNo);

            return true;
        }

        /// <summary>
        /// Uses the current SelectNo, which callers have already set to the new row. The new row
        /// gets the highlight sprite (index 1) and the old row is reset to sprite 0.
        /// </summary>
        private void UpdateSpriteOption(int newSelectNo, int oldSelectNo)
        {
            buttonBack[SelectNo].sprite = backSprite[1];
            buttonBack[oldSelectNo].sprite = backSprite[0];
        }

        /// <summary>
        /// The pivot's Y value moves the content by 0.16 per row scrolled, so scrollTop 2 tweens
        /// the pivot toward 1.32. animationCheck stays true until the tween reports completion.
        /// </summary>
        private void UpdateScrollPosition()
        {
            StartAnimation(scrollAnimationTime, content.pivot.y, 1f + (scrollTop * 0.16f));
            animationCheck = true;
            RefreshScrollBar();
        }

        /// <summary>
        /// iTween sends the update and complete callbacks to this GameObject by method name.
        /// Renaming OnUpdateCanvasPivot or OnCompleteCanvasPivot breaks the tween silently.
        /// ignoretimescale lets the scroll play while game time is stopped.
        /// </summary>
        private void StartAnimation(float time, float from, float to)
        {
            Hashtable hash = new Hashtable();
            hash.Add("time", time);
            hash.Add("ignoretimescale", true);
            hash.Add("from", from);
            hash.Add("to", to);
            hash.Add("onupdate", "OnUpdateCanvasPivot");
            hash.Add("oncomplete", "OnCompleteCanvasPivot");
            iTween.ValueTo(gameObject, hash);
        }

        private void OnUpdateCanvasPivot(float value)
        {
            content.pivot = new Vector2(0.5f, value);
        }

        private void OnCompleteCanvasPivot()
        {
            animationCheck = false;
        }

        /// <summary>
        /// Reparents the cursor to the selected row before positioning it, so the positions below
        /// are relative to that row.
        /// </summary>
        private void SetCursol()
        {
            cursol.transform.SetParent(Panel[SelectNo].transform);

            // オプション画面の3つの項目はカーソル移動しない
            for (int i = 0; i < Panel.Length; i++)
            {
                // These rows are found by GameObject name, so renaming one of those panels puts
                // its cursor back at the side offset.
                if (Panel[i].name == "GraphicsSettings" || Panel[i].name == "OperationCheckPanel" || Panel[i].name == "LicensePanel")
                {
                    if (this.SelectNo == i)
                    {
                        cursol.transform.localPosition = Vector3.zero;
                        return;
                    }
                }
            }

            // All other rows alternate sides: even rows put the cursor at +PointX and odd rows at
            // -PointX.
            if (this.SelectNo % 2 == 0)
            {
                cursol.transform.localPosition = new Vector3(PointX, 0, 0);
            }
            else
            {
                cursol.transform.localPosition = new Vector3(-PointX, 0, 0);
            }
        }

        /// <summary>
        /// Rows with no case, such as GraphicsSettings, OperationCheck and License, ignore
        /// horizontal input here.
        /// </summary>
        private void UpdateInputHorizontal()
        {
            switch (NoToPanelType(this.SelectNo))
            {
                case PanelType.MessageSpeed:
                    MessegeSpeed();
                    break;

                case PanelType.HUD:
                    HUD();
                    break;

                case PanelType.BGM:
                    BGM();
                    break;

                case PanelType.SE:
                    SE();
                    break;

                case PanelType.CameraUpDown:
                    CameraUpDown();
                    break;

                case PanelType.CameraRightRelt:
                    CameraRightLeft();
                    break;

                case PanelType.CameraRotate:
                    CameraRotationSpeed();
                    break;

                case PanelType.Language:
                    SelectLanguage();
                    break;
            }
        }

        private void PlaySE()
        {
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
        }

        /// <summary>
        /// A horizontal value of exactly zero counts as a right press. OptionInfo applies the step,
        /// and the resulting index is read back to find out whether it moved. The label is
        /// refreshed on every call, even when the index stayed at a limit.
        /// </summary>
        private void MessegeSpeed()
        {
            float horizontal = InputHelper.Horizontal.Current;
            int sign = horizontal >= 0f ? 1 : -1;

            SingletonMonoBehaviour<OptionInfo>.Instance.AdjustMessageSpeed(sign);
            int current = SingletonMonoBehaviour<OptionInfo>.Instance.MessageWaitIndex;
            if (messageSpeedSaveIndex != current)
            {
                PlaySE();

                int length = SingletonMonoBehaviour<OptionInfo>.Instance.MessageWaitLevelsLength;
                SetImageIndex(SelectNo, current, length - 1, 0);

                messageSpeedSaveIndex = current;
            }

            string id = string.Format("Option_MessageSpeed{0}", current + 1);
            SetText(messageSpeedText, textReference.TextPath, id);
        }

        /// <summary>
        /// Right selects ON and left selects OFF. The flag is written to OptionInfo on every call,
        /// but the sound and arrows update only on a change.
        /// </summary>
        private void HUD()
        {
            float horizontal = InputHelper.Horizontal.Current;
            bool current = horizontal >= 0f;
            SingletonMonoBehaviour<OptionInfo>.Instance.IsShowHUD = current;
            if (current != HUDSaveIndex)
            {
                PlaySE();
                SetImageBool(SelectNo, current);
                HUDSaveIndex = current;
            }

            string id = current ? "Option_ON" : "Option_OFF";
            SetText(HUDText, textReference.TextPath, id);
        }

        /// <summary>
        /// BGM and SE follow the same flow. VolumeSetup computes the stepped value, the arrows and
        /// sound react only to a real change, and the bar fill and stored volume are always
        /// rewritten.
        /// </summary>
        private void BGM()
        {
            float currentVolume = VolumeSetup(SingletonMonoBehaviour<OptionInfo>.Instance.BGMVolume);
            if (BGMSaveIndex != currentVolume)
            {
                PlaySE();
                SetImageIndex(SelectNo, currentVolume, 1, 0);
                BGMSaveIndex = currentVolume;
            }

            BGMVolume.fillAmount = currentVolume;
            SingletonMonoBehaviour<OptionInfo>.Instance.SetBGMVolume(currentVolume);
        }

        private void SE()
        {
            float currentVolume = VolumeSetup(SingletonMonoBehaviour<OptionInfo>.Instance.SEVolume);
            if (SESaveIndex != currentVolume)
            {
                PlaySE();
                SetImageIndex(SelectNo, currentVolume, 1, 0);
                SESaveIndex = currentVolume;
            }

            SEVolume.fillAmount = currentVolume;
            SingletonMonoBehaviour<OptionInfo>.Instance.SetSEVolume(currentVolume);
        }

        /// <summary>
        /// Steps by 0.1 in the input direction and clamps to 0..1. For example, 0.95 pushed right
        /// becomes 1.05 and clamps to 1, and 0.05 pushed left clamps to 0. Those exact end values
        /// are what SetImageIndex tests for.
        /// </summary>
        private float VolumeSetup(float baseVolume)
        {
            float horizontal = InputHelper.Horizontal.Current;
            int sign = horizontal >= 0f ? 1 : -1;

            const float Move = 0.1f;
            float current = baseVolume + (sign * Move);
            current = Mathf.Clamp(current, 0, 1f);

            return current;
        }

        private void CameraUpDown()
        {
            float horizontal = InputHelper.Horizontal.Current;
            bool current = horizontal >= 0f;
            SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraUDReverse = current;
            if (current != cameraUpDownSaveIndex)
            {
                PlaySE();
                SetImageBool(SelectNo, current);
                cameraUpDownSaveIndex = current;
            }

            string id = current ? "Option_ON" : "Option_OFF";
            SetText(cameraUpDownText, textReference.TextPath, id);
        }

        private void CameraRightLeft()
        {
            float horizontal = InputHelper.Horizontal.Current;
            bool current = horizontal >= 0f;
            SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraLRReverse = current;

            if (current != cameraRightLeftSaveIndex)
            {
                PlaySE();
                SetImageBool(SelectNo, current);
                cameraRightLeftSaveIndex = current;
            }

            string id = current ? "Option_ON" : "Option_OFF";
            SetText(cameraRightLeftText, textReference.TextPath, id);
        }

        private void CameraRotationSpeed()
        {
            float horizontal = InputHelper.Horizontal.Current;
            int sign = horizontal >= 0f ? 1 : -1;

            SingletonMonoBehaviour<OptionInfo>.Instance.AdjustCamRotateSpeed(sign);
            int current = SingletonMonoBehaviour<OptionInfo>.Instance.CameraSpeedIndex;
            if (cameraRotateSpeedSaveIndex != current)
            {
                PlaySE();

                int length = SingletonMonoBehaviour<OptionInfo>.Instance.CameraRotateSpeedLevelsLength;
                SetImageIndex(SelectNo, current, length - 1, 0);

                cameraRotateSpeedSaveIndex = current;
            }

            string id = string.Format("Option_CameraRotateSpeed{0}", current + 1);
            SetText(cameraRotateSpeedText, textReference.TextPath, id);
        }

        private void SelectLanguage()
        {
            float horizontal = InputHelper.Horizontal.Current;
            int sign = horizontal >= 0f ? 1 : -1;

            // Returns the language index after the step. Equality with the cached index means no
            // change, for example at either end of the list.
            var changeIndex = LocaleRepository.ChangeLanguageIndexSign(sign);
            if (languageSaveIndex != changeIndex)
            {
                PlaySE();
                SetImageIndex(
                    SelectNo,
                    changeIndex,
                    SingletonMonoBehaviour<LocaleRepository>.Instance.SelectableLanguageLength() - 1,
                    0);
                languageText.text =
                    SingletonMonoBehaviour<LocaleRepository>.Instance.CurrentLanguageText();
                languageSaveIndex = changeIndex;

                // Relaid after the language text changes, and only when such a component exists
                // under this menu.
                NaviFlameUI naviFlameUI = GetComponentInChildren<NaviFlameUI>();
                if (naviFlameUI != null)
                {
                    naviFlameUI.RefreshAlignment();
                }

                // OptionInfo is written only when the index actually changed, copying the language
                // that LocaleRepository now holds.
                SingletonMonoBehaviour<OptionInfo>.Instance.Language = LocaleRepository.Language;
            }
        }

        /// <summary>
        /// Adds a LocalizedTextSetter to the Text on first use and reuses it after that.
        /// </summary>
        private void SetText(Text text, LocalizedTextPath path, string id)
        {
            LocalizedTextSetter setter = text.GetComponent<LocalizedTextSetter>();
            if (setter == null)
            {
                setter = text.gameObject.AddComponent<LocalizedTextSetter>();
            }

            setter.UpdateText(path, id);
        }

        private void RefreshScrollBar()
        {
            scrollBar.CalcBarRect(scrollLength, scrollMaxDisplay, scrollTop);
        }

        /// <summary>
        /// A negative index from the scroll bar means the click missed it, and no change is made.
        /// After the new scrollTop is set, the selection is pulled into the visible window. With
        /// SelectNo 1 and a new top of 4, it becomes 4. With SelectNo 12 and a top of 3, it becomes
        /// 3 + 5 = 8. It is then clamped to 0..scrollLength-1.
        /// </summary>
        private bool UpdateClickScrollBar()
        {
            int newScrollPosition = scrollBar.PointerClickTopIndex(scrollLength, scrollMaxDisplay);
            if (newScrollPosition < 0)
            {
                return false;
            }

            if (newScrollPosition == scrollTop)
            {
                return false;
            }

            int oldSelectNo = SelectNo;
            scrollTop = newScrollPosition;

            if (SelectNo < scrollTop)
            {
                // カーソル位置が表示件数に対して上側に外れたら、現在のスクロール位置の上端。
                SelectNo = scrollTop;
            }
            else if (SelectNo >= scrollTop + (scrollMaxDisplay - 1))
            {
                // カーソル位置が表示件数に対して下側に外れたら、現在のスクロール位置の下端。
                SelectNo = scrollTop + (scrollMaxDisplay - 1);
            }

            if (SelectNo < 0)
            {
                SelectNo = 0;
            }

            if (SelectNo >= scrollLength)
            {
                SelectNo = scrollLength - 1;
            }

            SetCursol();
            UpdateScrollPosition();
            UpdateSpriteOption(SelectNo, oldSelectNo);

            return true;
        }

        /// <summary>
        /// Hovering only selects rows inside the visible window scrollTop..scrollTop+5. Because the
        /// window cannot change here, the scroll position is neither tweened nor refreshed. A
        /// negative index means no row is under the pointer.
        /// </summary>
        private bool UpdateMouseOverlapCursorIndex()
        {
            int selectIndex = mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
            if (selectIndex < 0)
            {
                return false;
            }

            if (selectIndex == SelectNo)
            {
                return false;
            }

            if ((selectIndex < scrollTop) || ((scrollTop + scrollMaxDisplay) <= selectIndex))
            {
                return false;
            }

            int oldSelectNo = SelectNo;
            SelectNo = selectIndex;
            SetCursol();
            UpdateSpriteOption(SelectNo, oldSelectNo);

            return true;
        }
    }
}
