/*
 * Lists main quest story entries for the story menu or, when built with isGallery, for the
 * gallery. LoadMenuItem builds one StoryListStruct per visible task up to the first one the player
 * has not passed, sorts them by the current sort type and sets the row count. SetMenuItem writes
 * the names into the rows. UpdateInfo fills the title, text and picture panel for the cursor
 * entry, loading text and sprite lazily and caching them on the entry until Dispose clears them.
 * ListUpdate moves the cursor from input and refreshes the panel whenever it moves.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace BRIMELIN
{
    public class MenuStoryListController : ItemListVertical<MenuItemElement>
    {
        /// <summary>
        /// One row of the list. isCompleted is true when the task's progress is below the player's
        /// main progress. category is 0 for those entries and 1 for the locked entry, and only
        /// sorting reads it. parsedText and sprite start empty and are filled on first display by
        /// UpdateInfo.
        /// </summary>
        [Serializable]
        public class StoryListStruct
        {
            public bool isCompleted;
            public QuestTask questTask;
            public int category;
            public string textID = string.Empty;
            public string eventName = string.Empty;
            public string parsedText = string.Empty;
            public Sprite sprite;

            public StoryListStruct(
                string id,
                string name,
                bool completed,
                QuestTask task,
                int category)
            {
                this.textID = id;
                this.eventName = name;
                this.isCompleted = completed;
                this.questTask = task;
                this.category = category;
            }
        }

        /// <summary>
        /// Locale code that switches on the fixed font and box sizes in Awake and SetMenuItem.
        /// </summary>
        private const string ChineseCode = "zh-tw";
        private const string PNG = "png";

        /// <summary>
        /// Bundle folder for story pictures; UpdateInfo appends '/' and the lowercased image name.
        /// </summary>
        private static readonly string assetBundleName =
            "menusprites/story";
        public static readonly string StoryTitleHeaderID = "StoryTitle_";
        public static readonly string StoryTextHeaderID = "StoryText_";
        private static readonly string HintTitleHeaderID = "HintTitle_";
        private static readonly string HintTextHeaderID = "HintText_";
        private static readonly string GalleryTitleID = "Gallery_Title";
        private static readonly string GalleryTextID = "Gallery_Text";
        private static readonly string HintImgName = "PictureHint";
        private static readonly string GalleryImgName = "PictureGallery";

        [SerializeField]
        private Sprite checkSprite;

        [SerializeField]
        private Text storyName;

        [SerializeField]
        private Text storyText;

        [SerializeField]
        private MenuSortText sortText;

        [SerializeField]
        private Image screenShot;

        /// <summary>
        /// Entries in display order after sorting; currentListIndex from the base indexes into it.
        /// </summary>
        private List<StoryListStruct> itemInfoList =
            new List<StoryListStruct>();

        /// <summary>
        /// Reused across UpdateInfo calls; its Length is reset to 0 before each bundle name is
        /// built.
        /// </summary>
        private StringBuilder _assetBundleName = new StringBuilder();

        /// <summary>
        /// Chooses the shared gallery title, text and picture instead of the per-task hint for the
        /// locked entry.
        /// </summary>
        private bool isUseAsGallery;

        public MenuSortText SortText
        {
            get { return this.sortText; }
        }

        /// <summary>
        /// Reads the cursor entry without a bounds check, so the list must not be empty.
        /// </summary>
        public bool IsCompletedTask()
        {
            return this.itemInfoList[this.currentListIndex].isCompleted;
        }

        /// <summary>
        /// Stored before Initialize and UpdateInfo run, since UpdateInfo and LoadMenuItem read it
        /// to pick the title, text and picture of the locked entry.
        /// </summary>
        public void InitStoryList(bool isGallery = false)
        {
            this.isUseAsGallery = isGallery;
            this.sortText.SetNext(0);
            this.Initialize();
            this.UpdateInfo();
        }

        public void SetStartIndex(int index)
        {
            base.SetStartIndex(index, this.menuItems.Length);
            this.UpdateInfo();
        }

        public void ListUpdate()
        {
            // With no entries nothing is read, not even the axis repeat state.
            if (this.itemInfoList.Count <= 0)
            {
                return;
            }

            InputHelper.Vertical.Update();
            InputHelper.Horizontal.Update();

            // Input is checked in priority order: vertical, horizontal, mouse hover, then scroll
            // bar. The panel is refreshed and the sound played only when the base reports that the
            // cursor actually moved.
            if (InputHelper.Vertical.PressedInterval() == true)
            {
                bool updated = base.UpdateListVertical();
                if (updated == true)
                {
                    this.UpdateInfo();
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
            }
            else if (InputHelper.Horizontal.PressedInterval() == true)
            {
                bool updated = base.UpdateListHorizontal();
                if (updated == true)
                {
                    this.UpdateInfo();
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
                }
            }
            else if (this.UpdateMouseOverlapCursorIndex(false) == true)
            {
                this.UpdateInfo();
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
            }
            else if (UpdateScrollBarClick() == true)
            {
                this.UpdateInfo();
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                        SEPlayer.Channel.kStandard,
                        SEPlayer.Key.kMoveMenuCursor);
            }
        }

        /// <summary>
        /// Only completed entries can be played: the task's scene list and progress go to
        /// GallerySceneManager and true is returned; otherwise it returns false and nothing
        /// happens. Like IsCompletedTask, it needs a non-empty list.
        /// </summary>
        public bool PlayEventScene()
        {
            StoryListStruct st =
                this.itemInfoList[this.currentListIndex];

            if (st.isCompleted == true)
            {
                QuestTask task = st.questTask;
                SceneList[] sceneList = task.scenes.ToArray();
                SingletonMonoBehaviour<GallerySceneManager>.Instance.PlayGallery(
                    sceneList, task.progress);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// None advances the sort text to its next type via SetNext(1); any other value is set
        /// directly. Reload and UpdateInfo then run so the rows and the panel follow the new order.
        /// </summary>
        public void Sort(MenuSortText.SortType sortType
            = MenuSortText.SortType.None)
        {
            if (sortType == MenuSortText.SortType.None)
            {
                this.sortText.SetNext(1);
            }
            else
            {
                this.sortText.SetType(sortType);
            }

            this.Reload();
            this.UpdateInfo();

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(
                SEPlayer.Channel.kStandard,
                SEPlayer.Key.kMoveMenuCursor);
        }

        /// <summary>
        /// Clears the shown text and picture and the cached text and sprite of every entry before
        /// Resources.UnloadUnusedAssets, so the next UpdateInfo loads them again.
        /// </summary>
        public void Dispose()
        {
            this.storyText.text = string.Empty;
            this.screenShot.sprite = null;
            for (int i = 0; i < this.itemInfoList.Count; i++)
            {
                StoryListStruct storyListStruct = this.itemInfoList[i];
                storyListStruct.parsedText = string.Empty;
                storyListStruct.sprite = null;
            }
            Resources.UnloadUnusedAssets();
        }

        protected override void Awake()
        {
            base.Awake();

            // For the zh-tw locale, best-fit sizing is turned off, the name uses a fixed size of
            // 28 and the text box is set to 620 by 260.
            bool isChinese = LocaleRepository.Language == ChineseCode;

            if (isChinese == true)
            {
                this.storyName.fontSize = 28;
                this.storyName.resizeTextForBestFit = false;

                this.storyText.resizeTextForBestFit = false;
                this.storyText.rectTransform.sizeDelta =
                    new Vector2(620f, 260f);
            }
        }

        protected override void LoadMenuItem()
        {
            itemInfoList.Clear();

            int userProgress =
                  SingletonMonoBehaviour<QuestConditionRepository>.Instance
                  .QuestMainProgress;
            Quest mainQuest = SingletonMonoBehaviour<QuestConditionRepository>
                  .Instance.QuestMain;
            List<QuestTask> tasks = mainQuest.list;
            // Example: with main progress 5 and visible tasks of progress 1, 3, 5, 7 in that
            // order, 1 and 3 become completed entries with story titles and 5 becomes the single
            // locked entry with a hint or gallery title. 7 is never read because of the break
            // below.
            foreach (QuestTask task in tasks)
            {
                bool conditionMet = task.progress < userProgress;
                // Tasks flagged invisibleStoryMenu add no entry and never stop the loop.
                bool isVisibleInMenu = task.invisibleStoryMenu == false;

                if (isVisibleInMenu == true)
                {
                    string textHeader = string.Empty;
                    int category = 0;
                    string textId = task.localizedName.TextID;
                    if (conditionMet == true)
                    {
                        textHeader =
                            MenuStoryListController.StoryTitleHeaderID + textId;
                    }
                    else
                    {
                        category = 1;
                        textHeader = this.isUseAsGallery == false
                            ? MenuStoryListController.HintTitleHeaderID + textId
                            : MenuStoryListController.GalleryTitleID;
                    }

                    this.textReference.TextID = textHeader;
                    string eventName =
                        LocalizedTextRepository.Find(this.textReference);

                    StoryListStruct storyListStruct =
                        new StoryListStruct(textId, eventName,
                        conditionMet, task, category);
                    this.itemInfoList.Add(storyListStruct);
                }

                // The loop ends after the first visible task not yet passed, so there is at most
                // one locked entry and later tasks are not read.
                if (conditionMet == false && isVisibleInMenu == true)
                {
                    break;
                }
            }

            this.SortInfoByProgress(this.sortText.CurrentType);

            this.CreateArrayLength = this.itemInfoList.Count;
        }

        protected override void SetMenuItem()
        {
            bool isChinese = LocaleRepository.Language == ChineseCode;

            // Indexes itemInfoList by row index, so there must be no more rows than entries.
            for (int i = 0; i < this.menuItems.Length; i++)
            {
                if (isChinese == true)
                {
                    this.menuItems[i].NameText.resizeTextForBestFit = false;
                    this.menuItems[i].NameText.rectTransform.sizeDelta =
                        new Vector2(480f, 48f);
                }

                this.menuItems[i].SetName(this.itemInfoList[i].eventName);
            }
        }

        private void UpdateInfo()
        {
            if (this.itemInfoList.Count <= 0)
            {
                return;
            }

            StoryListStruct listStruct =
                this.itemInfoList[this.currentListIndex];

            string textHeader = string.Empty;
            this.storyName.text = listStruct.eventName;

            // Text is looked up and run through TextParser only once per entry; later visits reuse
            // the stored NoneMetaString.
            if (string.IsNullOrEmpty(listStruct.parsedText) == true)
            {
                if (listStruct.isCompleted == true)
                {
                    textHeader =
                        MenuStoryListController.StoryTextHeaderID +
                        listStruct.textID;
                }
                else
                {
                    // Locked entries show the hint text of their own task, or the shared gallery
                    // text in gallery mode.
                    textHeader = this.isUseAsGallery == false
                        ? MenuStoryListController.HintTextHeaderID +
                        listStruct.textID
                        : MenuStoryListController.GalleryTextID;
                }

                this.textReference.TextID =
                    textHeader;

                string textString =
                    LocalizedTextRepository.Find(this.textReference);
                TextParser textParser = new TextParser(textString, true);

                listStruct.parsedText = textParser.NoneMetaString;
            }

            this.storyText.text = listStruct.parsedText;

            // Pictures are loaded only once per entry and kept on it until Dispose.
            if (listStruct.sprite == null)
            {
                string imageName = listStruct.textID;
                // Locked entries use a shared placeholder picture name rather than their task's
                // ID.
                if (listStruct.isCompleted == false)
                {
                    imageName = this.isUseAsGallery == false
                        ? MenuStoryListController.HintImgName
                        : MenuStoryListController.GalleryImgName;
                }
                //Because the title variables contain an 'é' replace it because assetbundles don't like it.
                imageName = imageName.Replace('é', 'e');

                // Example: an image name of 'Story01' gives 'menusprites/story/story01', and the
                // same string is passed with "png" to GetAssetBundleAssetPath to find the asset
                // inside the bundle.
                this._assetBundleName.Length = 0;
                this._assetBundleName.AppendFormat(
                    "{0:s}/{1:s}",
                    MenuStoryListController.assetBundleName, imageName.ToLower());
                AssetBundleReference reference =
                    SingletonMonoBehaviour<AssetBundleRepository>.Instance.Load(
                    this._assetBundleName.ToString(), true);
                string path = Utility.GetAssetBundleAssetPath(
                    this._assetBundleName.ToString(), MenuStoryListController.PNG);
                listStruct.sprite = reference.AssetBundle.LoadAsset<Sprite>(path);

                // The bundle reference is released once the sprite is taken from it; the sprite
                // stays cached on the entry.
                reference.Dispose();
                reference = null;
            }

            this.screenShot.sprite = listStruct.sprite;
        }

        private void SortInfoByProgress(MenuSortText.SortType type)
        {
            // Both orders put category 1, the locked entry, before completed ones, since
            // b.category - a.category is positive when only b is locked. Within a category, Old
            // sorts by ascending task progress and New by descending progress. Any other type
            // keeps the task-list order.
            if (type == MenuSortText.SortType.Old)
            {
                this.itemInfoList.Sort((StoryListStruct a, StoryListStruct b) =>
                   {
                       int categoryDelta = b.category - a.category;
                       if (categoryDelta != 0)
                       {
                           return categoryDelta;
                       }

                       return a.questTask.progress - b.questTask.progress;
                   }
                );
            }
            else if (type == MenuSortText.SortType.New)
            {
                this.itemInfoList.Sort((StoryListStruct a, StoryListStruct b) =>
                    {
                        int categoryDelta = b.category - a.category;
                        if (categoryDelta != 0)
                        {
                            return categoryDelta;
                        }

                        return b.questTask.progress - a.questTask.progress;
                    }
                );
            }
        }
    }
}
