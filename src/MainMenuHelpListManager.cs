/*
 * Builds and drives the help-tips list, a vertical item list filled with the tips that
 * HelpTipsConditionRepository reports as visible. LoadMenuItem turns each tip into a MenuHelpData
 * holding a localized title and its load position as Index, then sorts the entries by the current
 * sort type. SetMenuItem writes each title into the menu item at the same index. Whenever the
 * cursor, the sort or the list changes, UpdateInfo sends the selected entry to the help frame and
 * loads its image on first view. Enabling puts TextParser into help-text mode, and disabling
 * switches it back and frees the loaded help data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utage;

namespace BRIMELIN
{
    public class MainMenuHelpListManager : ItemListVertical<MenuItemElement>
    {
        [SerializeField] private MenuCommonCanvasSetter commonCanvas;
        [SerializeField] private Sprite menuIcon;

        [SerializeField] private MainMenuListManager mainMenuManager;
        [SerializeField] private GameObject          helpListObj;
        [SerializeField] private Sprite              exclamationMark;

        [SerializeField] private MenuHelpFlame  helpFlame;
        [SerializeField] private MenuSortText   sortText;

        [SerializeField] private LocalizedTextPath helpTextPath;
        
        /// <summary>
        /// Kept in display order: menuItems[i] shows helpDataList[i], and currentListIndex indexes
        /// into it.
        /// </summary>
        private List<MenuHelpData> helpDataList = new List<MenuHelpData>();
        private List<GameObject> scrollContentsList = new List<GameObject>();

        /// <summary>
        /// Sound key for page flips, passed to the string overload of PlayOneShot.
        /// </summary>
        private static readonly string PageSE = "UiPage";

        protected override void LoadMenuItem()
        {
            // Cleared first so a reload after a sort change does not append duplicates.
            this.helpDataList.Clear();

            List<HelpTips> helpList = HelpTipsConditionRepository.Instance.GetVisibleTips();

            // The inherited text reference is borrowed for the help text path and restored after
            // the loop, so later lookups through it use the original path.
            LocalizedTextPath oldPath = this.textReference.TextPath;
            this.textReference.TextPath = this.helpTextPath;
            
            for (var i = 0; i < helpList.Count; i++)
            {
                HelpTips item = helpList[i];
                this.textReference.TextID = item.localizedName.TextID;
                string title = LocalizedTextRepository.Find(this.textReference);

                var data = new MenuHelpData(title, this.textReference.TextID);
                // Index records load order, which SortByID uses for both sort directions.
                data.Index = i;
                
                this.helpDataList.Add(data);
            }

            this.textReference.TextPath = oldPath;
            
            // Sorting changes only the order, so the count stored next is the same either way.
            this.SortByID(this.sortText.CurrentType);
            
            this.CreateArrayLength = this.helpDataList.Count;
        }

        protected override void SetMenuItem()
        {
            // For the zh-tw locale, best-fit sizing is turned off and the name box fixed at 480 by
            // 48 before each title is set.
            var isChinese = LocaleRepository.Language == "zh-tw";
            for (var i = 0; i < this.menuItems.Length; i++)
            {
                if (isChinese)
                {
                    this.menuItems[i].NameText.resizeTextForBestFit = false;
                    this.menuItems[i].NameText.rectTransform.sizeDelta = new Vector2(480f, 48f);
                }
                
                this.menuItems[i].SetName(this.helpDataList[i].Title);
                
                // List entries show titles only; the image slot stays hidden.
                this.menuItems[i].Image.enabled = false;
            }
        }

        /// <summary>
        /// Update actual info.
        /// </summary>
        private void UpdateInfo()
        {
            // With no entries there is nothing to show, so the help frame is left as it is.
            if (this.helpDataList.Count <= 0)
            {
                return;
            }
            
            if (this.helpFlame.gameObject.activeInHierarchy == false)
            {
                this.helpFlame.gameObject.SetActive(true);
            }
            var helpData = this.helpDataList[this.currentListIndex];
            
            // Images load the first time an entry is shown and stay loaded until OnDisable
            // disposes the entries.
            if (helpData.IsWaitLoadImg)
            {
                helpData.LoadImage();
            }
            
            this.helpFlame.SetInfo(helpData);

        }
        
        /// <summary>
        /// 有効になったときの処理
        /// </summary>
        private void OnEnable()
        {
            // テキストを各セクションに沿ったもののみ表示する
            TextParser.HelpText = true;

            this.helpListObj.SetActive (true);

            // メニューの共通UIをセットする。
            this.commonCanvas.InputUIChanger.SetControllerUIs("MenuHelp");
            this.commonCanvas.MainTitle.gameObject.SetActive(true);
            this.commonCanvas.MainTitle.SetTextID("MainMenuHelp_Title");
            this.commonCanvas.SubTitle.gameObject.SetActive(true);
            this.commonCanvas.SubTitle.SetTextID("MainMenuHelp_Parent");
            this.commonCanvas.MenuIcon.enabled = true;
            this.commonCanvas.MenuIcon.sprite = this.menuIcon;
            this.commonCanvas.MenuIcon.SetNativeSize();
            // Called with 0 here and with 1 when the sort button is pressed; LoadMenuItem then
            // reads sortText.CurrentType.
            this.sortText.SetNext(0);
            
            this.Initialize();
            // UpdateInfo reads helpDataList and currentListIndex, so it runs after Initialize.
            this.UpdateInfo();
        }

        private void OnDisable()
        {
            // なるべく多くのテキスト（ヘルプに登録されているテキスト含む）を表示する
            TextParser.HelpText = false;

            // Each help entry is disposed, then the frame, and finally
            // Resources.UnloadUnusedAssets frees assets that nothing references any more.
            for (var i = 0; i < this.menuItems.Length; i++)
            {
                this.helpDataList[i].Dispose();
            }
            
            this.helpFlame.Dispose();

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// フレームごとの処理
        /// </summary>
        private void Update()
        {
            // Cancel takes precedence over every other input; it returns control to the main menu
            // and hides this list.
            if (InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                // メニューに戻る
                this.mainMenuManager.SetMainMenuActive(true);
                this.helpListObj.SetActive (false);
                this.gameObject.SetActive (false);
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
            }
            else if (InputHelper.PageRightDown())
            {
                // Page keys flip pages inside the help frame, not list entries, and the sound
                // plays only when MovePage reports a change.
                if (this.helpFlame.MovePage (1))
                {
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, MainMenuHelpListManager.PageSE);
                }
            }
            else if (InputHelper.PageLeftDown())
            {
                if (this.helpFlame.MovePage (-1))
                {
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, MainMenuHelpListManager.PageSE);
                }
            }
            else if (this.helpDataList.Count > 0)
            {
                // Axes are updated before the sort check, so key-repeat timing stays current even
                // on a sort frame.
                InputHelper.Vertical.Update();
                InputHelper.Horizontal.Update();
                if (InputHelper.GetButtonDown(InputAlias.Sort))
                {
                    this.sortText.SetNext(1);
                    // Reload rebuilds the list in the new order, and the info panel is then
                    // refreshed for the entry now under the cursor.
                    this.Reload();
                    this.UpdateInfo();
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                }
                else if (InputHelper.Vertical.PressedInterval())
                {
                    // The info panel refreshes only when the move reports a change.
                    if (this.UpdateListVertical())
                    {
                        this.UpdateInfo();
                        SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                    }

                }
                else if (InputHelper.Horizontal.PressedInterval())
                {
                    if (this.UpdateListHorizontal())
                    {
                        this.UpdateInfo();
                        SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                    }

                }
                else if (this.UpdateMouseOverlapCursorIndex(false))
                {
                    this.UpdateInfo();
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                }
                else if (this.UpdateScrollBarClick())
                {
                    this.UpdateInfo();
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                }
            }
        }
        
        private void SortByID(MenuSortText.SortType type)
        {
            // Old sorts by ascending Index (load order 0, 1, 2) and New by descending Index (2, 1,
            // 0); any other type keeps load order.
            if (type == MenuSortText.SortType.Old)
            {
                // ID順
                this.helpDataList.Sort((lhs, rhs) => lhs.Index - rhs.Index);
            }
            else if (type == MenuSortText.SortType.New)
            {
                // 新着順
                this.helpDataList.Sort((lhs, rhs) => rhs.Index - lhs.Index);
            }
        }
    }

}
