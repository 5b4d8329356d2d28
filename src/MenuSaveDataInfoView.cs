/*
 * Save-slot selection list for both starting a new game and loading one. LoadMenuItem sizes the
 * list from the save summaries and the current mode, and SetMenuItem fills the rows in file-number
 * order. Each frame, Update handles one action: cancel closes this overlay scene, decide or click
 * acts on the selected row, and otherwise cursor movement is applied. In new-game mode an occupied
 * slot first opens an overwrite dialog, and isDialogFinished blocks all input until OnStartNewGame
 * receives the answer; after a choice, this scene is removed and either character selection or
 * game loading follows.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using DialogType = BRIMELIN.DialogueManager.DialogType;

namespace BRIMELIN
{
    public class MenuSaveDataInfoView : ItemListVertical<MenuSaveDataInfo>
    {
        /// <summary>
        /// Scene added after a new-game slot is confirmed.
        /// </summary>
        [SerializeField] [Scene] private string charaSelectScenePath = string.Empty;
        [SerializeField] private NaviFlameUI naviFlame;
        [SerializeField] private MenuControllerKey controllerKey;
        [SerializeField] private LocalizedTextReference textReferenceDialog;
        private SavedataSummary[] summaries;
        /// <summary>
        /// False only while the overwrite confirmation is open; OnStartNewGame sets it back.
        /// </summary>
        private bool isDialogFinished = true;

        private void Start()
        {
            Initialize();

            naviFlame.SetNavi(controllerKey);
            SingletonMonoBehaviour<BGMPlayer>.Instance.PlayLoop(BGMPlayer.Key.kBgmMainTheme, openingFadeInTime: 0.5f, closingFadeOutTime: 0.7f);
        }

        private void Update()
        {
            if (!isDialogFinished)
            {
                return;
            }

            // The branches are exclusive, so one frame never both cancels and decides; movement is
            // checked only when neither button was pressed.
            if (InputHelper.GetButtonDown(InputAlias.Cancel))
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);

                // Overlayフラグをリセット
                SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
                // The overlay flag is cleared before the scene removal, the same order LoadGame
                // uses.
                SceneSequencer.RemoveScene(gameObject.scene.path);
            }
            else if (InputHelper.GetButtonDown(InputAlias.Decide) ||
                     MouseClickOnSelectButton())
            {
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);

                switch (SingletonMonoBehaviour<GameSavedata>.Instance.CurrentMode)
                {
                case GameSavedata.Mode.NewGame:
                    NewGame();
                    break;
                case GameSavedata.Mode.LoadGame:
                    LoadGame();
                    break;
                }
            }
            else
            {
                // Both axis helpers advance every frame, but vertical repeat wins over horizontal,
                // then mouse hover, then a scroll-bar click; the cursor sound plays only when the
                // list reports a change.
                InputHelper.Vertical.Update();
                InputHelper.Horizontal.Update();
                if (InputHelper.Vertical.PressedInterval())
                {
                    if (UpdateListVertical())
                    {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                    }
                }
                else if (InputHelper.Horizontal.PressedInterval())
                {
                    if (UpdateListHorizontal())
                    {
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                    }
                }
                else if (UpdateMouseOverlapCursorIndex())
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                }
                else if (UpdateScrollBarClick())
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
                }
            }
        }

        protected override void LoadMenuItem()
        {
            // The summaries are copied into an array that NewGame and SetMenuItem look up later.
            // New-game mode makes a row for every save file, and load-game mode only for saves
            // that exist.
            summaries = SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.Summaries.ToArray();
            switch (SingletonMonoBehaviour<GameSavedata>.Instance.CurrentMode)
            {
            case GameSavedata.Mode.NewGame:
                CreateArrayLength = GameSavedata.SaveFileNum;
                break;
            case GameSavedata.Mode.LoadGame:
                CreateArrayLength = summaries.Length;
                break;
            }
        }

        protected override void SetMenuItem()
        {
            var index = 0;
            // index advances only when a row is filled, so in load-game mode the rows pack
            // existing saves together: saves only at the first and third file numbers give two
            // rows holding those FileNos. In new-game mode every file number gets a row, so
            // SaveFileNum must cover the whole Min..Max range.
            for (var fileNo = GameSavedata.MinSaveFileNo; fileNo <= GameSavedata.MaxSaveFileNo; ++fileNo)
            {
                var summary = Array.Find(summaries, x => (x.FileNo == fileNo));
                if (summary != null)
                {
                    // textReference comes from the base list and supplies the text path for the
                    // quest subtitle.
                    var subTitle = GetSaveDataSubTitle(summary, textReference.TextPath);
                    var info = base.menuItems[index++];
                    info.FileNo = fileNo;
                    info.SetTitle(subTitle);
                    info.SetNameData(summary.playerName, summary.doragonName);
                    info.SetSaveTime(summary.saveTime);
                    info.SetPlayTime(summary.playTime);
                }
                else if (SingletonMonoBehaviour<GameSavedata>.Instance.CurrentMode == GameSavedata.Mode.NewGame)
                {
                    var info = menuItems[index++];
                    info.FileNo = fileNo;
                    info.ShowEmptyMessage();
                }
            }
        }

        private void NewGame()
        {
            // With no rows there is nothing selected, so decide does nothing.
            if (menuItems.IsNullOrEmpty())
            {
                return;
            }

            var info = menuItems[currentListIndex];
            var summary = Array.Find(summaries, x => (x.FileNo == info.FileNo));
            if (summary != null)
            {
                // セーブデータが見つかったら確認を促す
                textReferenceDialog.TextID = "MenuSelectSaveData_OverwriteData";
                // textReferenceDialog is pointed at three IDs in turn to fetch the message, yes
                // and no strings; yesString is passed before noString, and OnStartNewGame treats
                // index 0 as proceed.
                var text = LocalizedTextRepository.Find(textReferenceDialog);

                textReferenceDialog.TextID = "MenuDialog_Yes";
                var yesString = LocalizedTextRepository.Find(textReferenceDialog);
                textReferenceDialog.TextID = "MenuDialog_No";
                var noString = LocalizedTextRepository.Find(textReferenceDialog);
                SingletonMonoBehaviour<DialogueManager>.Instance.CreateHorizontalDialog(text, yesString, noString, 1, OnStartNewGame, Vector3.zero, DialogueManager.Timing.NoWait);

                // Set after the dialog is created, so Update skips input from the next frame until
                // the callback runs.
                isDialogFinished = false;
            }
            else
            {
                // An empty slot needs no confirmation and goes on as if the first option had been
                // chosen.
                OnStartNewGame(0);
            }
        }

        private void OnStartNewGame(int index)
        {
            // Reset on every answer, so a declined overwrite gives list input back.
            isDialogFinished = true;

            if (index != 0)
            {
                return;
            }

            // currentListIndex still points at the confirmed row because list input was blocked
            // while the dialog was open.
            SingletonMonoBehaviour<GameSavedata>.Instance.SaveFileNo = menuItems[currentListIndex].FileNo;

            // Unlike cancel and load, the overlay flag is left as it is here, and the
            // character-select scene is added after this one is removed.
            SceneSequencer.RemoveScene(gameObject.scene.path);
            SceneSequencer.AddScene(charaSelectScenePath);
        }

        private void LoadGame()
        {
            if (menuItems.IsNullOrEmpty())
            {
                return;
            }

            // The chosen FileNo is recorded before StartLoadGame so the load knows which file to
            // read.
            SingletonMonoBehaviour<GameSavedata>.Instance.SaveFileNo = menuItems[currentListIndex].FileNo;
            // Overlayフラグをリセット
            SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;

            SceneSequencer.RemoveScene(gameObject.scene.path);
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartLoadGame();
        }

        /// <summary>
        /// セーブデータ画面で表示するクエストタスクを取得する
        /// 
        /// 表示用のクエストが複数ある場合に使用する特殊処理
        /// </summary>
        public static QuestTask GetVisibleQuestTask(SavedataSummary summary)
        {
            var currentTask = summary.MainQuestCurrentTask;
            var mainQuest = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMain;
            // On the last main quest the current task is returned as is, even if it is flagged
            // invisible.
            if (mainQuest.IsLastQuest(currentTask.progress))
            {
                return currentTask;
            }

            // Steps back through earlier tasks while the story-menu hide flag is set; this relies
            // on some earlier task being visible.
            while(currentTask.invisibleStoryMenu)
            {
                // 表示設定が有効になるまでタスクを遡る
                currentTask = mainQuest.GetPrevTask(currentTask.progress);
            }
            return currentTask;
        }

        public static string GetSaveDataSubTitle(SavedataSummary summary, LocalizedTextPath textPath)
        {
            QuestTask visibleTask = GetVisibleQuestTask(summary);
            // The lookup ID is the story-title header joined with the visible task's name ID,
            // resolved under the caller's text path.
            var taskID = visibleTask.localizedName.TextID;
            var header = MenuStoryListController.StoryTitleHeaderID;
            var textID = header + taskID;
            var text = LocalizedTextRepository.Find(new LocalizedTextReference(textPath, textID));
            return text;
        }

        public static string GetSaveDataTitle()
        {
            // Any language other than "ja" gets the English title.
            return (LocaleRepository.Language == "ja") ? "リトルドラゴンズカフェ" : "Little Dragons Café";
        }
    }
}
