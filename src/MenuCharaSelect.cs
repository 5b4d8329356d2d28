/*
 * Runs the new-game character selection screen as a state machine stepped by Update. In
 * SelectChara the player picks the brother or the sister. Deciding opens two text input dialogs in
 * a row, for the player name and then the helper name, each run by the DoDialog coroutine; the
 * second one's callback moves to CheckChara. CheckChara either starts the game with the chosen
 * roles and names or returns to selection, and on PS4 it first waits in GameSavePS4 for the save
 * thread. Most steps share one textReference, setting its TextID, and briefly its path, before
 * each lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
	public class MenuCharaSelect : MonoBehaviour
	{
		// 何をしているか
		private enum State
		{
			SelectChara,
			InputNames,
			CheckChara,
			GameSavePS4,
		}

		[SerializeField]	private Text headerText = null;
		[SerializeField]	private MenuCharaSelectView charaSelectView = null;
		[SerializeField]	private MenuCharaSelectView checkPlayerView = null;

		[SerializeField]	private LocalizedTextReference textReference = null;

		[Scene]
		[SerializeField]
		private string selectSaveDataScenePath = string.Empty;

		[SerializeField]	private LocalizedTextPath characterNamePath = null;

		[SerializeField]	private NaviFlameUI naviFlame = null;
		[SerializeField]	private MenuControllerKey uiKeyInfo = null;

		[SerializeField]
		private Character brotherData = null;
		[SerializeField]
		private Character sisterData = null;

		[SerializeField]
		private MenuCharacterImage brother = null;
		[SerializeField]
		private MenuCharacterImage sister = null;

		// 選択強調演出サイズ
		private static readonly float ScaleUnselected = 0.95f;

		/// <summary>
		/// Index 0 places the brother and index 1 the sister during selection.
		/// </summary>
		[SerializeField] private Vector3[] selectViewPositions;

		// 確認用
		[SerializeField] private Vector3[] checkViewPositions;

		private State state = State.SelectChara;

		// キャラクター
		private bool isPlayerBoy = true;	// 少年が選択されているかどうか
		/// <summary>
		/// True while the left (decide) button of the check view is highlighted; it is reset to
		/// true each time the check view opens.
		/// </summary>
		private bool isDecide = true;

		// うわさ名の返答
		private string playerName = string.Empty;
		private string helperName = string.Empty;

		/// <summary>
		/// charaSelectView registers its left button as index 1 and its right button as 0 here.
		/// </summary>
		private MouseOverlapMenuCursorSelector mouseOverlapMenuCursorSelector = null;

		/// <summary>
		/// Filled on PS4 when the choice is confirmed, and used once the save finishes.
		/// </summary>
		private SceneList startSceneList;

		private void Start()
		{
			InitCharaSelectView();

			// 操作情報
			naviFlame.SetNavi(uiKeyInfo);
			mouseOverlapMenuCursorSelector = new MouseOverlapMenuCursorSelector();
			charaSelectView.InitMouseOverlapMenu(mouseOverlapMenuCursorSelector);

			// キャラクター選択画面に入ったタイミングでセーブデータを新規作成
			SingletonMonoBehaviour<GameSavedata>.Instance.NewGame();

			SingletonMonoBehaviour<BGMPlayer>.Instance.PlayLoop(BGMPlayer.Key.kBgmCharaSelect, true,
				0.5f, 0.7f); // BGM再生
		}

		private void Update()
		{
			if (!SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished)
			{
				return;		// フェード演出が終わるまで入力を受付ない
			}

			switch (state)
			{
			case State.SelectChara:
				if (InputHelper.GetButtonDown(InputAlias.Cancel))
				{
					// キャンセルしたらシーン遷移
					Scene scene = gameObject.scene;
					// Leaving by Cancel removes this scene by its path.
					SceneSequencer.RemoveScene(scene.path);

					// PS4だとシーンを何度も入れ替えているので、シーンの追加処理を省く
					if (GamePlatfrom.PS4)
					{
						SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
					}
					else
					{
						SceneSequencer.AddScene(selectSaveDataScenePath);
					}

					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
				}
				else if (InputHelper.GetButtonDown(InputAlias.Decide)
						 || mouseOverlapMenuCursorSelector.PointClick(isPlayerBoy ? 1 : 0))
				{
					// Next : プレーヤー名入力へ
					state = State.InputNames;
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);

					CreatePlayerNameDialog();
				}
				else if (IsChangeButton(isPlayerBoy))
				{
					// IsChangeButton only reports a move toward the other button, so a plain
					// toggle is enough.
					isPlayerBoy = !isPlayerBoy;
					charaSelectView.SetButton(isPlayerBoy);
					UpdateSelectChara();
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				}
				break;
			case State.CheckChara:
				if (InputHelper.GetButtonDown(InputAlias.Cancel))
				{
					// 選択画面に戻る
					state = State.SelectChara;
					checkPlayerView.gameObject.SetActive(false);
					InitCharaSelectView();
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCancelMenuContents);
				}
				else if (InputHelper.GetButtonDown(InputAlias.Decide)
						 || mouseOverlapMenuCursorSelector.PointClick(isDecide ? 1 : 0))
				{
					// Next : シーン遷移
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);

					// isDecide false means the right (cancel) button was chosen. That returns to
					// selection, and the names are refilled from their defaults when the dialogs
					// reopen.
					if (isDecide)
					{
						if (isPlayerBoy)
						{
							// 主人公
							SingletonMonoBehaviour<CharacterRollDefiner>.Instance.SetPlayerBoy();
						}
						else
						{
							SingletonMonoBehaviour<CharacterRollDefiner>.Instance.SetPlayerGirl();
						}

						// プレーヤー名やうわさ名を登録しなおしておく
						CharacterCondition brotherCondition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(brotherData);
						CharacterCondition sisterCondition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(sisterData);

						// Names follow the role. Example: with the sister chosen, playerName "A"
						// and helperName "B", the brother gets "B" and the sister gets "A".
						brotherCondition.ArrangementName = isPlayerBoy ? playerName : helperName;
						sisterCondition.ArrangementName = isPlayerBoy ? helperName : playerName;

						if (GamePlatfrom.PS4)
						{
							// 次に生成するシーンを取得しておく
							startSceneList = SingletonMonoBehaviour<QuestExecuter>.Instance.OnGameStart();

							SingletonMonoBehaviour<GameTimer>.Instance.NewGame();	// ゲームの開始時間直前に行う
							// The scene change waits in GameSavePS4 for the save thread's result.
							state = State.GameSavePS4;
						}
						else
						{
							// Other platforms start the new game at once.
							SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
							Scene scene = gameObject.scene;
							SceneSequencer.RemoveScene(scene.path);
							SingletonMonoBehaviour<SceneSequencer>.Instance.StartNewGame();
						}
					}
					else
					{
						// 再度選択メニューだけ表示
						state = State.SelectChara;
						checkPlayerView.gameObject.SetActive(false);
						InitCharaSelectView();
					}
				}
				else if (IsChangeButton(isDecide))
				{
					isDecide = !isDecide;
					checkPlayerView.SetButton(isDecide);
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kMoveMenuCursor);
				}
				break;
			case State.GameSavePS4:
				{
					// Polled each frame until the save thread is done.
					if (SingletonMonoBehaviour<GameSaveThread>.Instance.InProcess)
					{
						break;
					}

					// A canceled or failed save returns to CheckChara with the check view still
					// showing, so the player can confirm again.
					if (SingletonMonoBehaviour<GameSaveThread>.Instance.Canceled || !SingletonMonoBehaviour<GameSaveThread>.Instance.Success)
					{
						// 保存できなかったら確認画面に戻る
						state = State.CheckChara;
						break;
					}

					// 今回作成したセーブファイル番号を反映し、シーンの遷移を行う
					int fileNo = GameSavedata.FileNameToFileNo(SingletonMonoBehaviour<GameSaveThread>.Instance.SavedFileName);
					// The file number taken from the saved file name is recorded before the scenes
					// in startSceneList are loaded.
					SingletonMonoBehaviour<GameSavedata>.Instance.SaveFileNo = fileNo;

					SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
					SceneSequencer.RemoveScene(gameObject.scene.path);
					SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(startSceneList);
				}
				break;
			}
		}

		private void StartNewGameScene()
		{

		}

		/// <summary>
		/// Sets up selection: the header text, both characters at their select positions with the
		/// highlight for isPlayerBoy, and the two buttons (brother on the left, sister on the
		/// right), with the left one highlighted when isPlayerBoy.
		/// </summary>
		private void InitCharaSelectView()
		{
			// テキストの取得
			textReference.TextID = "CharaSelect_Header01";
			headerText.text = LocalizedTextRepository.Find(textReference);

			// スプライトの位置・サイズ初期化
			brother.SetPosition(selectViewPositions[0]);
			sister.SetPosition(selectViewPositions[1]);

			// 色、外枠初期化
			UpdateSelectChara();

			// ボタンオブジェクトの初期化と、ボタンテキストの取得セット
			charaSelectView.gameObject.SetActive(true);
			charaSelectView.SetButton(isPlayerBoy);

			textReference.TextID = "CharaSelect_Button01";
			string boyText = LocalizedTextRepository.Find(textReference);
			textReference.TextID = "CharaSelect_Button02";
			string girlText = LocalizedTextRepository.Find(textReference);
			charaSelectView.SetText(boyText, girlText);
		}

		/// <summary>
		/// Sets up confirmation: the chosen character moves to the player spot, and both characters
		/// are drawn alike at reduced scale with no outline or overlay. The buttons read decide on
		/// the left and cancel on the right, with decide highlighted.
		/// </summary>
		private void InitCheckPlayerView()
		{
			// テキストの取得
			textReference.TextID = "CharaSelect_Header02";
			headerText.text = LocalizedTextRepository.Find(textReference);

			isDecide = true;

			// スプライトの位置・サイズ初期化
			Vector3 playerPos = checkViewPositions[0];
			Vector3 helperPos = checkViewPositions[1];

			brother.SetPosition(isPlayerBoy ? playerPos : helperPos);
			brother.SetScale(ScaleUnselected);
			brother.EnableOutline(false);
			brother.Overlay.enabled = false;

			sister.SetPosition(isPlayerBoy ? helperPos : playerPos);
			sister.SetScale(ScaleUnselected);
			sister.EnableOutline(false);
			sister.Overlay.enabled = false;

			checkPlayerView.gameObject.SetActive(true);
			MenuCharacterImage player = isPlayerBoy ? brother : sister;
			MenuCharacterImage helper = isPlayerBoy ? sister : brother;
			checkPlayerView.SetName(playerName, helperName);
			checkPlayerView.SetButton(isDecide);

			textReference.TextID = "CharaSelect_Button03";
			string decideText = LocalizedTextRepository.Find(textReference);
			textReference.TextID = "CharaSelect_Button04";
			string cancelText = LocalizedTextRepository.Find(textReference);
			checkPlayerView.SetText(decideText, cancelText);
		}

		// プレーヤー・ヘルパーの入れ替え時処理
		private void UpdateSelectChara()
		{
			brother.EnableOutline(isPlayerBoy);
			brother.Overlay.enabled = !isPlayerBoy;
			brother.SetScale(isPlayerBoy ? 1.0f : ScaleUnselected);

			sister.EnableOutline(!isPlayerBoy);
			sister.Overlay.enabled = isPlayerBoy;
			sister.SetScale(isPlayerBoy ? ScaleUnselected : 1.0f);
		}

		// プレーヤー名入力ダイアログ
		private void CreatePlayerNameDialog()
		{
			textReference.TextID = "CharaSelect_DialogMessage01";
			string message = LocalizedTextRepository.Find(textReference);
			System.Action<string> OnPlayerNameFinish = delegate (string name)
			{
				playerName = name;
				CreateHelperNameDialog();    // プレーヤー名入力後、うわさ名入力用のダイアログ呼出し
			};

			SetDefaultName();

			StartCoroutine(DoDialog(message, playerName, OnPlayerNameFinish));
		}

		// ヘルパー名入力ダイアログ
		private void CreateHelperNameDialog()
		{
			textReference.TextID = "CharaSelect_DialogMessage02";
			string message = LocalizedTextRepository.Find(textReference);
			System.Action<string> OnHelperNameFinish = delegate (string name)
			{
				helperName = name;

				// Next : 確認
				state = State.CheckChara;

				charaSelectView.gameObject.SetActive(false);
				InitCheckPlayerView();
			};

			StartCoroutine(DoDialog(message, helperName, OnHelperNameFinish));
		}

		/// <summary>
		/// Shows a text input popup and waits one frame at a time until its callback fires. It then
		/// passes the text from the TextInputResult it created to OnFinidhed, and ignores the index
		/// the popup reports.
		/// </summary>
		private IEnumerator DoDialog(string message, string defaultName, Action<string> OnFinidhed)
		{
			bool isDialogFinish = false;
			var result = new TextInputResult();

			Action<int> callback = delegate (int index)
			{
				isDialogFinish = true;
			};

			textReference.TextID = "MenuOperation_Decide";
			string decide = LocalizedTextRepository.Find(textReference);


			// うわさ名記入用のダイアログ
			textReference.TextID = "CharaSelect_InputFieldMessage";
			string defaultMessage = LocalizedTextRepository.Find(textReference);

			// The maximum name length comes from the current locale.
			int characterNameLength = SingletonMonoBehaviour<LocaleRepository>.Instance.GetCharacterNameLength();

			SingletonMonoBehaviour<DialogueManager>.Instance.CreateTextInputPopup(message, decide,
				callback, defaultName, characterNameLength, defaultMessage, result, DialogueManager.Timing.NoWait);

			while (!isDialogFinish)
			{
				yield return null;
			}

			if (OnFinidhed != null)
			{
				OnFinidhed(result.text);
			}
		}

		/// <summary>
		/// Returns true only for input toward the button that is not highlighted; checkFlag true
		/// means the left one is. With keys, a right press (input &gt;= 0) while the left button is
		/// highlighted gives true, and a left press while the right is highlighted gives false ==
		/// false, which is true.
		/// </summary>
		private bool IsChangeButton(bool checkFlag)
		{
			InputHelper.Horizontal.Update();

			if (InputHelper.Horizontal.PressedInterval())
			{
				float input = InputHelper.Horizontal.Current;
				return (input >= 0) == checkFlag;
			}
			else
			{
				int index = mouseOverlapMenuCursorSelector.MouseOverlapMenuCursorIndex();

				// Evaluated as (0 <= index) && ((index == 0) == checkFlag). Example: hovering
				// index 0, the right button, while the left is highlighted gives true, and a
				// negative index gives false.
				return 0 <= index && index == 0 == checkFlag;
			}
		}


		// LOCALIZE
		private void SetDefaultName()
		{
			var defaultPath = textReference.TextPath;
			textReference.TextPath = characterNamePath;
			string playerKey = isPlayerBoy ? "Chara01" : "Chara02";
			string helperKey = isPlayerBoy ? "Chara02" : "Chara01";
			textReference.TextID = playerKey;
			playerName = LocalizedTextRepository.Find(textReference);
			textReference.TextID = helperKey;
			helperName = LocalizedTextRepository.Find(textReference);
			textReference.TextPath = defaultPath;
		}
	}
}
