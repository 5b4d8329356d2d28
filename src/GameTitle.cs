using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

namespace BRIMELIN
{
	public class GameTitle : MonoBehaviour
	{
		[Serializable]
		public class TitleButtonInfo
		{
			public ButtonIndex nextScene;
			public ColorButton button;
			[Scene]
			public string scenePath = string.Empty;
			public bool isInteractable = true;
		}

		public enum ButtonIndex
		{
			NewGame = 0,
			LoadGame,
			Option,
			Exit
		}

		private enum State
		{
			SelectMenu,
		}

		/// <summary>
		/// Stays true until Load finishes its closing half-second wait, so early input is ignored.
		/// </summary>
		private bool isLoading = true;

		[SerializeField]
		private TitleButtonInfo[] buttonsInfo;

		[SerializeField]
		private MenuCursorController cursor;

		[SerializeField]
		private Text copyRightText = null;

		[SerializeField]
		private LocalizedTextReference textMenuReference;

		private readonly string ExitDialogTextID = "MenuDialog_GameExit";

		private State state;

		/// <summary>
		/// Index into buttonsInfo. Load sets it from ButtonIndex values, so buttonsInfo must list
		/// the buttons in ButtonIndex order.
		/// </summary>
		private int currentIndex;

		private Blur blurEffect;

		private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector;

		void Start()
		{
			isLoading = true;
			StartCoroutine(Load());

			var buildInfo = BuildInformation.Instance;
			if (copyRightText)
			{
				// デフォルト
				string copyRightString = "© Example Works/Sample Studio Co. All rights reserved.";

				// Any region other than these three keeps the default text.
				if (buildInfo.publishRegion == BuildInformation.PublishRegion.Japan)
				{
					//日本
					copyRightString = "©Example Works Intl / Sample Studio Co.\nLicensed to and published by Demo Publishing Co.";
				}
				else if (buildInfo.publishRegion == BuildInformation.PublishRegion.Asia)
				{
					//台湾
					copyRightString = "©Example Works Intl / Sample Studio Co.\nLicensed to and published by Demo Publishing Co. and Test Entertainment.";
				}
				else if (buildInfo.publishRegion == BuildInformation.PublishRegion.Europe)
				{
					//欧州
					copyRightString = "© Example Works / Sample Studio Co.\nLicensed to and published by Placeholder Media Ltd.";
				}

				copyRightText.text = copyRightString;
			}

			SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;
		}

		void Update()
		{
			//Dialog 表示にチェック
			if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0)
			{
				return;
			}

			if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading)
			{
				return;
			}

			if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene)
			{
				return;
			}

			if (!SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished)
			{
				return;
			}

			if (isLoading)
			{
				return;
			}

			switch (state)
			{
				case State.SelectMenu:
					if (InputHelper.GetButtonDown(InputAlias.Decide) || mouseOverlapMenuCursorSelector.PointClick(currentIndex))
					{
						OnSelect();
						SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
					}
					else
					{
						InputHelper.Horizontal.Update();

						if (InputHelper.Horizontal.PressedInterval())
						{
							float horizontal = InputHelper.Horizontal.Current;
							do
							{
								// Steps one button in the input direction with wrap-around,
								// repeating past disabled buttons. With four buttons and LoadGame
								// disabled, moving right from NewGame (0) skips 1 and lands on
								// Option (2).
								currentIndex += (horizontal >= 0f) ? 1 : -1;
								currentIndex = (currentIndex + buttonsInfo.Length) % buttonsInfo.Length;
							} while (!buttonsInfo[currentIndex].isInteractable);

							SetSelectButton();
							SetCursor();
							SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
						}

						//マウスによるカーソル位置判定
						int maxMenuIndex = mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();
						// A negative index means no button is under the mouse. Hovering a disabled
						// button leaves the selection unchanged.
						if ((maxMenuIndex >= 0) && (maxMenuIndex != currentIndex))
						{
							if (buttonsInfo[maxMenuIndex].isInteractable)
							{
								SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
								currentIndex = maxMenuIndex;
								SetSelectButton();
								SetCursor();
							}
						}
					}
					break;
			}
		}

		void OnDestroy()
		{
			SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;
		}

		//シーン削除時に呼ばれる
		void OnSceneUnloaded(Scene scene)
		{
			var selected = buttonsInfo[currentIndex];
			switch (selected.nextScene)
			{
				// For NewGame and LoadGame, nothing is restored while the overlay flag is still
				// set. For Option, the flag is cleared here so Update reads input again.
				case ButtonIndex.NewGame:
				case ButtonIndex.LoadGame:
					if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene)
					{
						return;
					}
					break;
				case ButtonIndex.Option:
					SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
					break;
			}

			// Only unloading the scene this button opened shows the canvas again and removes the
			// blur.
			if (scene.path == selected.scenePath)
			{
				GetComponent<Canvas>().enabled = true;
				BlurEffect(false);
			}
		}

		void OnSelect()
		{
			var selected = buttonsInfo[currentIndex];
			switch (selected.nextScene)
			{
				case ButtonIndex.NewGame:
					SingletonMonoBehaviour<GameSavedata>.Instance.CurrentMode = GameSavedata.Mode.NewGame;
					// On PS4 the button's scenePath is overwritten, so the later unload check
					// compares against the replacement path.
					if (GamePlatfrom.PS4)
					{
						selected.scenePath = "Assets/BRIMELIN/Scenes/Title/CharacterSelect.unity";
					}
					break;
				case ButtonIndex.LoadGame:
					SingletonMonoBehaviour<GameSavedata>.Instance.CurrentMode = GameSavedata.Mode.LoadGame;
					if (Application.platform == RuntimePlatform.PS4)
					{
						selected.scenePath = "Assets/BRIMELIN/Scenes/Title/SelectSaveDataPS4.unity";
					}
					break;
				case ButtonIndex.Option:
					break;
			}

			if (selected.nextScene == ButtonIndex.Exit)
			{
				CreateGameExitDialog();
				return;
			}

			// Setting the overlay flag makes Update return early until it is cleared, so the menu
			// takes no input while the added scene is open.
			GetComponent<Canvas>().enabled = false;
			BlurEffect(true);
			SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = true;
			SceneSequencer.AddScene(selected.scenePath);
		}

		void SetSelectButton()
		{

			for (int i = 0; i < buttonsInfo.Length; ++i)
			{
				bool isSelect = (i == currentIndex);
				// Disabled buttons are skipped so their colour from SetInteractableColor is not
				// replaced by a select state.
				if (!buttonsInfo[i].isInteractable)
				{
					continue;
				}
				buttonsInfo[i].button.Select(isSelect);
			}
		}

		void SetUpButtons()
		{
			// @fix NOBUG-12847
			CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.blocksRaycasts = true;

			mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
			mouseOverlapMenuCursorSelector.Resize(buttonsInfo.Length);

			for (int i = 0; i < buttonsInfo.Length; ++i)
			{
				TitleButtonInfo btn = buttonsInfo[i];
				if (btn.nextScene == ButtonIndex.LoadGame)
				{
					// LoadGame is enabled only when at least one save summary exists.
					var isExists = IsExistsSaveData();
					btn.isInteractable = isExists;
					btn.button.SetInteractableColor(isExists);
				}

				//BoxCollider2Dがアタッチされる
				MouseOverlapMenu targetMenu = btn.button.gameObject.AddComponent<MouseOverlapMenu>();
				mouseOverlapMenuCursorSelector.Add(targetMenu, i);
			}
		}

		void SetCursor()
		{
			Vector3 pos = buttonsInfo[currentIndex].button.transform.position;
			cursor.SetPos(pos);
		}

		void SetContentsActive(bool isActive)
		{
			cursor.SetCursorEnabled(isActive);

			foreach (TitleButtonInfo btn in buttonsInfo)
			{
				btn.button.gameObject.SetActive(isActive);
			}
		}

		public void BlurEffect(bool isEnable)
		{
			// The Blur is looked up on the main camera once and cached. Without one, the call does
			// nothing and leaves light shafts untouched.
			if (blurEffect == null)
			{
				var camera = Camera.main;
				blurEffect = camera.GetComponent<Blur>();
				if (blurEffect == null)
				{
					return;
				}
			}

			blurEffect.enabled = isEnable;
			// Light shafts are switched opposite to the blur.
			Utility.LightShaftsEnable(!isEnable);
		}

		//NOBUG-12822 セーブデータ有り無し検索を軽量化した
		bool IsExistsSaveData()
		{
			return SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.Summaries.Count > 0;
		}

		IEnumerator Load()
		{
			SetContentsActive(false);

			//セッーブデータ取得のフラグ建て
			SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.LoadStart();
			// Waits frame by frame until summary loading ends, so IsExistsSaveData sees the final
			// count.
			while (SingletonMonoBehaviour<GameSummaryLoadThread>.Instance.InProcess)
			{
				yield return null;
			}

			bool isDataExists = IsExistsSaveData();
			// The default selection is LoadGame when saves exist, and NewGame otherwise.
			currentIndex = isDataExists ? (int)ButtonIndex.LoadGame : (int)ButtonIndex.NewGame;

			SetContentsActive(true);

			// Buttons are made active before components are added to them and before the selection
			// and cursor are placed.
			SetUpButtons();
			SetSelectButton();
			SetCursor();

			// BGM
			SingletonMonoBehaviour<BGMPlayer>.Instance.PlayLoop(BGMPlayer.Key.kBgmMainTheme, true, 0.5f, 0.7f);

			yield return new WaitForSeconds(0.5f);

			//  マウスカーソル有効化
			MouseCursor.EnableGUI = true;

			isLoading = false;
		}


		private void CreateGameExitDialog()
		{
			BlurEffect(true);
			Action gameExitCallback = () =>
			{
				Application.Quit();
				return;
			};

			// 「いいえ」で終了時にゲームを継続するためブラー処理を戻す
			Action<int> yesNoCloseCallback = delegate (int value)
			{
				// 0 is the OK button, which fades out and then quits. Any other value removes the
				// blur and returns to the menu.
				if (value == 0)
				{
					// "はい"が選択された
					SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut(null, gameExitCallback);
				}
				else
				{
					// "いいえ"を選択された
					BlurEffect(false);
				}
				return;
			};

			// One reference serves three lookups, so each Find must run right after its TextID is
			// set.
			textMenuReference.TextID = ExitDialogTextID;
			var titleString = LocalizedTextRepository.Find(textMenuReference);

			// ボタンに付ける名前をローカライズ対応
			textMenuReference.TextID = "MenuDialog_GameExitOK";
			var okButtonString = LocalizedTextRepository.Find(textMenuReference);

			// ボタンに付ける名前をローカライズ対応
			textMenuReference.TextID = "MenuDialog_GameExitCancel";
			var cancelButtonString = LocalizedTextRepository.Find(textMenuReference);

			int cancel = 1;
			SingletonMonoBehaviour<DialogueManager>.Instance.CreateHorizontalDialog(titleString, okButtonString, cancelButtonString, cancel, yesNoCloseCallback, Vector3.zero, DialogueManager.Timing.NoWait);
		}
	}
}
