/*
 * Opens the main menu, the dish menu or the options scene as an overlay when its input arrives. It
 * does this only on frames with no loading, conversation, dialogue, transition, pause or other
 * busy state, and only while the player has control. Opening pauses the game and turns off camera
 * control, and for the two menus also player control. The SceneSequencer unload event, subscribed
 * in Start and removed in OnDestroy, resumes the game and re-enables control when the overlay
 * closes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
	public class MainMenuAction : MonoBehaviour
	{
		[SerializeField, Scene] private string menuScenePath = string.Empty;
		[SerializeField, Scene] private string optionScenePath = string.Empty;
		private FieldAction connectedFieldAction;


		//====================================================================================================
		// Unity callback methods
		//

		private void Start()
		{
			SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;
		}

		private void OnDestroy()
		{
			SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;
		}

		private void Update()
		{
			if( SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading ){
				return;
			}

			// 会話中はメニューを開かせない.
			if( ConversationSequencer.InConversation ){
				return;
			}
			if( SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading ){
				return;
			}
			// This null check must stay before the IsEnableControll read that follows.
			if( PlayerController.ActiveInstance == null ){
				return;
			}
			if( !PlayerController.ActiveInstance.IsEnableControll ){
				return;
			}

			if( SingletonMonoBehaviour<DragonStatus>.Instance.IsDishGetApproach ){
				return;
			}
			if( SingletonMonoBehaviour<DragonStatus>.Instance.IsRequestDragonChange ){
				return;
			}
			if( SingletonMonoBehaviour<PlayableCafeWorks>.Instance.IsWorking ){
				return;
			}
			if( SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount( DialogueManager.DialogType.Standard ) > 0 ){
				return;
			}
			// シーン間トランジション演出が再生中なら抜ける.
			if( !SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished ||
				SingletonMonoBehaviour<TransitionFadeScreen>.Instance.fadeMode == TransitionFadeScreen.FadeMode.FadeOut ){
				return;
			}
			if( PauseManager.IsPaused ){
				return;
			}

			if( InputHelper.GetButtonDown( InputAlias.MainMenu ) ){
				// Player control is switched off here and switched back on by OnSceneUnloaded when
				// the menu scene closes.
				PlayerController.ActiveInstance.IsEnableControll = false;

				EnableComponents( false );
				SingletonMonoBehaviour<PauseManager>.Instance.Pause();
				// The two menu inputs differ only in this value, which picks the menu's starting
				// entry.
				MainMenuListManager.DefaultMenuIndex = -1;
				// Set before the scene is added; while it stays true, OnSceneUnloaded ignores
				// every unload.
				SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = true;
				SceneSequencer.AddScene( menuScenePath );

			} else if( InputHelper.GetButtonDown( InputAlias.DishMenu ) ){
				PlayerController.ActiveInstance.IsEnableControll = false;

				EnableComponents( false );
				SingletonMonoBehaviour<PauseManager>.Instance.Pause();
				MainMenuListManager.DefaultMenuIndex = 1;
				SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = true;
				SceneSequencer.AddScene( menuScenePath );

			} else if( InputHelper.GetButtonDown( InputAlias.Pause ) || Input.GetKeyDown( KeyCode.Escape ) ){
				// The options path leaves player control alone, and its unload branch only resumes
				// and re-enables components.
				EnableComponents( false );
				SingletonMonoBehaviour<PauseManager>.Instance.Pause();
				SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = true;
				SceneSequencer.AddScene( optionScenePath );
			}
		}

		// シーンが閉じられた.
		private void OnSceneUnloaded( Scene scene )
		{
			if( SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene ){
				return;
			}
			if( PlayerController.ActiveInstance == null ){
				return;
			}

			// Unloads of other scenes are ignored, so an unrelated unload never resumes the game.
			if( scene.path == menuScenePath ){
				SingletonMonoBehaviour<PauseManager>.Instance.Resume();
				PlayerController.ActiveInstance.IsEnableControll = true;

				EnableComponents( true );

			} else if( scene.path == optionScenePath ){
				SingletonMonoBehaviour<PauseManager>.Instance.Resume();

				EnableComponents( true );
			}
		}

		private void EnableComponents( bool enable )
		{
			// フィールドアクション判定がプレイヤーコントローラ自身にある場合.
			FieldActionManager fieldActionManager = PlayerController.ActiveInstance.FieldActionManager;
			if( fieldActionManager ){
				// On disable the stored field action is cleared first, so only the enable path
				// reaches the connected field action and turns its control on.
				if( enable ){
					connectedFieldAction	= fieldActionManager.GetConnectedFieldAction();
				} else {
					connectedFieldAction	= null;
				}
				if( connectedFieldAction ){
					connectedFieldAction.IsEnableControll = enable;
				}
			}

			// 停止対象であるカメラコントローラ.
			if( Camera.main ){
				// Searches upward from the main camera, so the FreeLookCam may sit on a parent
				// object.
				UnityStandardAssets.Cameras.FreeLookCam freeLookCam	= Camera.main.GetComponentInParent<UnityStandardAssets.Cameras.FreeLookCam>();
				if( freeLookCam ){
					freeLookCam.IsEnableControll	= enable;
				}
			}
		}
	}
}
