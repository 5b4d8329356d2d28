/*
 * Drives the options scene as a small state machine. Start snapshots the current option data and
 * opens the top menu, and Update then dispatches each frame to the handler for currentMode. Each
 * handler lets its panel consume input, or calls ChangeMode when an entry is chosen or cancel is
 * pressed. ChangeMode hides the previous panel, activates the new one and sets the navigation key
 * hint. Cancelling from the top menu leaves through ExitScene, which saves and notifies listeners
 * only when the option data differs from the snapshot taken at Start.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace BRIMELIN {
	public class OptionSystemContorol : MonoBehaviour {
		[SerializeField]
		private GameObject generalSettings;
		[SerializeField]
		private GameObject soundSettings;
		[SerializeField]
		private GameObject graphicsSettings;
		[SerializeField]
		private GameObject controlSettings;
		[SerializeField]
		private GameObject advancedGraphicsSettings;
		[SerializeField]
		private GameObject keybindSettings;
		[SerializeField]
		private GameObject operationPlayer;
		[SerializeField]
		private GameObject operationDragon;
		[SerializeField]
		private GameObject license;
		[SerializeField]
		private MenuOptionTop menuOptionTop;
		[SerializeField]
		private NaviFlameUI naviFlame;

		[SerializeField]
		private MenuControllerKey keySetDefault;
		[SerializeField]
		private MenuControllerKey keySetKeyBind;
		[SerializeField]
		private MenuControllerKey keyBack;
		[SerializeField]
		private MenuControllerKey keyBackOK;

		/// <summary>
		/// Holds one pair of decide and cancel labels whose text IDs are swapped to match which
		/// face button confirms.
		/// </summary>
		[Serializable]
		public class PS4AssignData {
			[SerializeField]
			private LocalizedTextSetter decideTextSetter;
			[SerializeField]
			private LocalizedTextSetter cancelTextSetter;

			/// <summary>
			/// These stay empty until the first ReplaceText call fills both from the setters.
			/// Keeping the original IDs lets later calls swap from them rather than from IDs that
			/// were already swapped.
			/// </summary>
			private string decideTextID = string.Empty;
			private string cancelTextID = string.Empty;

			/// <summary>
			/// 決定、キャンセルのテキストを、PS4のボタン配置によって入れ替え
			/// </summary>
			public void ReplaceText() {

				if (string.IsNullOrEmpty(decideTextID)) {
					decideTextID = decideTextSetter.GetTextID();
				}
				if (string.IsNullOrEmpty(cancelTextID)) {
					cancelTextID = cancelTextSetter.GetTextID();
				}

				// 決定ボタンが○かどうか
				bool isEnterCircle = KeyBindConditionRepository.PS4EnterButtonAssignCircle();

				// When the circle button confirms, each label keeps its own ID; otherwise the two
				// IDs are exchanged.
				decideTextSetter.SetTextID(isEnterCircle ? decideTextID : cancelTextID);
				cancelTextSetter.SetTextID(isEnterCircle ? cancelTextID : decideTextID);
			}
		}
		/// <summary>
		/// The scene path that ExitScene adds back when the options were not opened from the title.
		/// </summary>
		[SerializeField, Scene]
		private string scenePaths;

		[SerializeField]
		private PS4AssignData[] ps4AssignData;

		private enum Mode {
			Top,
			GeneralSettings,
			GraphicsSettings,
			SoundSettings,
			ControlSettings,
			AdvancedGraphicsSettings,
			KeyBind,
			OpetationPlayer,
			OpetationDragon,
			License,
		}
		/// <summary>
		/// Selects the handler that UpdateMode runs; only ChangeMode assigns it.
		/// </summary>
		private Mode currentMode;

		/// <summary>
		/// The panel currently shown. It is null until the first ChangeMode, so it is checked
		/// before being deactivated.
		/// </summary>
		private GameObject currentObject;

		private MenuOptionGeneral		menuGeneralSettings;
		private MenuOptionSound			menuSoundSettings;
		private MenuOptionControl		menuControlSettings;
		
		private MenuGraphicsSettings	menuGraphicsSettings;
		private MenuOptionAdvancedGraphics menuAdvancedGraphicsSettings;
		private MenuOptionKeyBind		menuOptionKeyBindSettings;

		/// <summary>
		/// While this is true, Update skips all input handling.
		/// </summary>
		private bool isWaitingSave = false;

		// 変更前のオプション設定
		private OptionInfoSavedata changeBeforeOptionInfo;

		/// <summary>
		/// Static hook raised after a change in options was detected and a save was started.
		/// Because it is static, subscribers stay registered across instances until they remove
		/// themselves.
		/// </summary>
		public static System.Action OnApplyOptions = null;


		/// <summary>
		/// Plays a sound effect on the standard channel.
		/// </summary>
		private static void PlayOneShot(SEPlayer.Key key) {
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, key);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Start() {

			isWaitingSave = false;
			// The snapshot is taken before any panel is shown, so ExitScene can tell whether
			// anything changed while this scene was open.
			changeBeforeOptionInfo = SingletonMonoBehaviour<OptionInfo>.Instance.MakeSavedata();

			// Each settings panel object must carry its menu component; the results are cached for
			// the per-frame handlers.
			menuGeneralSettings		= generalSettings.GetComponent<MenuOptionGeneral>();
			menuGraphicsSettings	= graphicsSettings.GetComponent<MenuGraphicsSettings>();
			menuSoundSettings		= soundSettings.GetComponent<MenuOptionSound>();
			menuControlSettings		= controlSettings.GetComponent<MenuOptionControl>();
			menuAdvancedGraphicsSettings = advancedGraphicsSettings.GetComponent<MenuOptionAdvancedGraphics>();
			menuOptionKeyBindSettings = keybindSettings.GetComponent<MenuOptionKeyBind>();

			menuOptionKeyBindSettings.SeNaviFlameUI(naviFlame);

			// The top menu opens first, with the back/OK hint.
			ChangeMode(Mode.Top);

		}


		/// <summary>
		/// 毎度処理
		/// </summary>
		void Update() {
			if(isWaitingSave) {
				return;
			}
			UpdateMode();
		}

		/// <summary>
		/// モード変更
		/// </summary>
		/// <param name="mode"></param>
		private void ChangeMode(Mode mode) {

			// Only one panel is visible at a time: the previous one is hidden before the next one
			// is chosen.
			if (currentObject) {
				currentObject.SetActive(false);
			}

			switch (mode) {
				case Mode.Top:
					currentObject = menuOptionTop.gameObject;
					break;
				case Mode.GeneralSettings:
					currentObject = generalSettings;
					break;
				case Mode.GraphicsSettings:
					currentObject = graphicsSettings;
					break;
				case Mode.SoundSettings:
					currentObject = soundSettings;
					break;
				case Mode.ControlSettings:
					currentObject = controlSettings;
					break;
				case Mode.OpetationPlayer:
					currentObject = operationPlayer;
					break;
				case Mode.AdvancedGraphicsSettings:
					currentObject = advancedGraphicsSettings;
					break;
				case Mode.KeyBind:
					currentObject = keybindSettings;
					break;
				case Mode.OpetationDragon:
					currentObject = operationDragon;
					break;
				case Mode.License:
					currentObject = license;
					break;
				default:
					break;
			}
		
			// Hint selection works as follows: Top and GraphicsSettings show back/OK, KeyBind
			// shows its own hint, and every other mode shows back only.
			var naviKey = keyBack;
			if (mode == Mode.Top || mode == Mode.GraphicsSettings) {
				naviKey = keyBackOK;
			} else if(mode == Mode.KeyBind) {
				naviKey = keySetKeyBind;
			}

			currentMode = mode;
			currentObject.SetActive(true);

			naviFlame.SetNavi(naviKey);
		}

		private void UpdateMode() {
			// Both axis helpers are updated once per frame, before the mode handler runs.
			InputHelper.Vertical.Update();
			InputHelper.Horizontal.Update();
			switch (currentMode) {
				case Mode.Top:
					UpdateOptionTop();
					break;
				case Mode.GeneralSettings:
					UpdateGeneralSettings();
					break;
				case Mode.GraphicsSettings:
					UpdateGraphicsSettings();
					break;
				case Mode.SoundSettings:
					UpdateSoundSettings();
					break;
				case Mode.ControlSettings:
					UpdateControlSettings();
					break;
				case Mode.KeyBind:
					UpdateKeyBindSettings();
					break;
				case Mode.OpetationPlayer:
					UpdateOpetationPlayer();
					break;
				case Mode.OpetationDragon:
					UpdateOpetationDragon();
					break;
				case Mode.AdvancedGraphicsSettings:
					UpdateAdvancedGraphicsSettings();
					break;
				case Mode.License:
					UpdateLicense();
					break;
				default:
					break;
			}

		}


		/// <summary>
		/// オプショントップ
		/// </summary>
		private void UpdateOptionTop() {
			// UpdateInput returning true means an entry was chosen. CurrentListIndex maps 0 to
			// General, 1 to Graphics, 2 to Sound, 3 to Control, 4 to KeyBind and 5 to License, and
			// any other index does nothing.
			if(menuOptionTop.UpdateInput() == true) {
				if (menuOptionTop.CurrentListIndex == 0) {
					PlayOneShot(SEPlayer.Key.kDecideMenuContents);
					ChangeMode(Mode.GeneralSettings);
				} else if(menuOptionTop.CurrentListIndex == 1) {
					PlayOneShot(SEPlayer.Key.kDecideMenuContents);
					ChangeMode(Mode.GraphicsSettings);
				} else if (menuOptionTop.CurrentListIndex == 2) {
					PlayOneShot(SEPlayer.Key.kDecideMenuContents);
					ChangeMode(Mode.SoundSettings);
				} else if (menuOptionTop.CurrentListIndex == 3) {
					PlayOneShot(SEPlayer.Key.kDecideMenuContents);
					ChangeMode(Mode.ControlSettings);
				} else if (menuOptionTop.CurrentListIndex == 4) {
					PlayOneShot(SEPlayer.Key.kDecideMenuContents);
					ChangeMode(Mode.KeyBind);
				}else if (menuOptionTop.CurrentListIndex == 5) {
					PlayOneShot(SEPlayer.Key.kDecideMenuContents);
					ChangeMode(Mode.License);
				}
			}else if(InputHelper.GetButtonDown(InputAlias.Cancel)) {
				// Cancel is read only when the menu reported no choice this frame, and leaving the
				// top menu exits the scene.
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ExitScene();
			}
		}

		/// <summary>
		/// Leaves the options scene by comparing fresh option data with the Start snapshot. Only
		/// when they differ does it start a save and raise OnApplyOptions. It then removes this
		/// scene, and unless the title is active, it adds scenePaths back.
		/// </summary>
		private void ExitScene() {
			// オプション情報が変更されていたら
			OptionInfoSavedata savedata = SingletonMonoBehaviour<OptionInfo>.Instance.MakeSavedata();
			if (!savedata.Equals(changeBeforeOptionInfo)) {
				SingletonMonoBehaviour<OptionInfoSaveThread>.Instance.StartSave();
				if (OnApplyOptions != null) {
					OnApplyOptions();
				}
			}

			// このシーンから抜けます(StartFlowから始まっていることが前提)
			SceneSequencer.RemoveScene(this.gameObject.scene.path);

			// タイトルからSCENE遷移で呼ばれる場合
			if (SceneSequencer.IsInTitle()) {
				// When the options were reached from the title, removing this scene is all that is
				// needed.
				return;
			}

			// ポーズから呼ばれている場合
			SceneSequencer.AddScene(scenePaths);
		}

		private IEnumerator WaitSaveAndExitScene() {


			// オプション情報が変更されていたら
			if (OnApplyOptions != null) {
				OptionInfoSavedata savedata = SingletonMonoBehaviour<OptionInfo>.Instance.MakeSavedata();
				if (!savedata.Equals(changeBeforeOptionInfo)) {
					isWaitingSave = true;
					SingletonMonoBehaviour<OptionInfoSaveThread>.Instance.StartSave();
					while (SingletonMonoBehaviour<OptionInfoSaveThread>.Instance.InProcess) {
						yield return null;
					}
					OnApplyOptions();
				}
			}

			// このシーンから抜けます(StartFlowから始まっていることが前提)
			SceneSequencer.RemoveScene(this.gameObject.scene.path);

			// タイトルからSCENE遷移で呼ばれる場合
			if (SceneSequencer.IsInTitle()) {
				yield break;
			}

			// ポーズから呼ばれている場合
			SceneSequencer.AddScene(scenePaths);
		}

		/// <summary>
		/// 一般設定
		/// </summary>
		public void UpdateGeneralSettings() {
			// A true result means the panel used this frame's input, so cancel is ignored until a
			// frame where it did not.
			if (menuGeneralSettings.UpdateInput() == true) {
			
			} else if(InputHelper.GetButtonDown(InputAlias.Cancel)){
				// 一般設定から戻る
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ChangeMode(Mode.Top);
			}
			
		}

		/// <summary>
		/// グラフィック設定
		/// </summary>
		private void UpdateGraphicsSettings() {
			// The checks run in a fixed order: panel input first, then cancel back to Top, then
			// the advanced graphics request, so at most one of them acts per frame.
			if (menuGraphicsSettings.UpdateInput() == true) {
			} else if(InputHelper.GetButtonDown(InputAlias.Cancel)){
				// グラフィック設定から戻る
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ChangeMode(Mode.Top);
			} else if(menuGraphicsSettings.DecideAdvancedGraphics) {
				// 決定ボタンで遷移
				PlayOneShot(SEPlayer.Key.kDecideMenuContents);
				ChangeMode(Mode.AdvancedGraphicsSettings);
			}
		}

		/// <summary>
		/// サウンド設定
		/// </summary>
		public void UpdateSoundSettings() {
			// This follows the same pattern as general settings: cancel returns to Top only on a
			// frame where the panel reports no input.
			if (menuSoundSettings.UpdateInput() == true) {
			} else if(InputHelper.GetButtonDown(InputAlias.Cancel)) {
				// サウンド設定から戻る
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ChangeMode(Mode.Top);
			}

		}

		/// <summary>
		/// コントロール設定
		/// </summary>
		public void UpdateControlSettings() {
			// Cancel is checked only when the control panel did not use the input.
			if (menuControlSettings.UpdateInput() == true) {
			} else if(InputHelper.GetButtonDown(InputAlias.Cancel)) {
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ChangeMode(Mode.Top);
			}
		}



		/// <summary>
		/// Cancel returns to Top, and either page key flips to the dragon page.
		/// UpdateOpetationDragon mirrors this, so paging alternates between the two pages.
		/// </summary>
		private void UpdateOpetationPlayer() {
			

			// キャンセルが押された
			if (InputHelper.GetButtonDown(InputAlias.Cancel)) {
				// 操作説明から戻る
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ChangeMode(Mode.Top);
			} else if (InputHelper.PageRightDown() || InputHelper.PageLeftDown()) {
				PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
				ChangeMode(Mode.OpetationDragon);
			}
		}

		private void UpdateOpetationDragon() {


			// キャンセルが押された
			if (InputHelper.GetButtonDown(InputAlias.Cancel)) {
				// 操作説明から戻る
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ChangeMode(Mode.Top);
			} else if (InputHelper.PageRightDown() || InputHelper.PageLeftDown()) {
				PlayOneShot(SEPlayer.Key.kMoveMenuCursor);
				ChangeMode(Mode.OpetationPlayer);
			}
		}

		/// <summary>
		/// 高度なグラフィック画面
		/// </summary>
		private void UpdateAdvancedGraphicsSettings() {
			// Cancel returns to the graphics settings rather than Top, which also restores the
			// back/OK hint there.
			if (menuAdvancedGraphicsSettings.UpdateInput() == true) {
			} else if(InputHelper.GetButtonDown(InputAlias.Cancel)) {
				// グラフィック設定に戻る
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ChangeMode(Mode.GraphicsSettings);
			}
		}

		/// <summary>
		/// キーバインド設定
		/// </summary>
		private void UpdateKeyBindSettings() {
			// While the key bind repository is scanning, no menu input is handled, cancel
			// included.
			if (SingletonMonoBehaviour<KeyBindConditionRepository>.Instance.Scaning) {
				return;
			}
			if (menuOptionKeyBindSettings.UpdateInput()== true) {

			} else if(InputHelper.GetButtonDown(InputAlias.Cancel)) {
				// キーバインド設定から戻る
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ChangeMode(Mode.Top);
			}
		}

		/// <summary>
		/// ライセンス画面
		/// </summary>
		private void UpdateLicense() {
			// キャンセルキーで抜ける
			if (InputHelper.GetButtonDown(InputAlias.Cancel)) {
				// The license screen has no panel input; only cancel is read, and it returns to
				// Top.
				PlayOneShot(SEPlayer.Key.kCancelMenuContents);
				ChangeMode(Mode.Top);
			}
		}
	}
}
