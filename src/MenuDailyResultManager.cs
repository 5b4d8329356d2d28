/*
 * Runs the daily result scene. It flags an overlay UI scene, sets up navigation and pages, fills
 * the result view, and starts the animation after the fade-in, first showing a help tip when one
 * matches. Update routes input: cancel skips the animation, and once it is done, cancel fades out
 * and unloads this scene. The info button on page 0 opens the cafe menu scene on top and hides
 * this view until the observer's unload callback shows it again.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class MenuDailyResultManager : MonoBehaviour
	{
		/// <summary>
		/// Number of seconds after which a debug build closes the screen on its own.
		/// </summary>
		private static readonly float ForceCloseTime = 20.0f;

		[SerializeField]
		private GameObject viewParent;

		[SerializeField]
		private MenuDailyResult dailyResult;
		[SerializeField]
		private MenuPageViewController pageController;
		[SerializeField]
		private NaviFlameUI naviFlame;
		[SerializeField]
		private MenuControllerKey uiKey;
		[SerializeField, Scene]
		private string menuCafeScene = string.Empty;

		private float timer;
		private MenuUISceneObserver observer;

		private void Start()
		{
			observer = new MenuUISceneObserver(menuCafeScene, UnloadedCallback);

			SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = true;
			naviFlame.SetNavi(uiKey);
			pageController.SetArrows();
			pageController.SetOverlayLayers();
			dailyResult.InitResultView();

			// 画面がフェードインしたらupdate开始
			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeIn(null, StartResultView);
		}

		private void Update()
		{
			if (!SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished) { return; }
			// Input is ignored while the cafe menu scene opened from here is loaded.
			if (observer.IsSceneActive) { return; }
			if (pageController.IsInAnimation) { return; }
			// The timer only counts on frames that pass the checks above, so it pauses during
			// fades, page animations and while the sub-scene is open.
			CheckDebugAutoClose();

			if (SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0){ return; }

			if (!dailyResult.IsAnimationFinished && InputHelper.GetButtonDown(InputAlias.Cancel))
			{
				// 演出スキップ
				dailyResult.SkipAnimation();
				return;
			}

			if (!dailyResult.IsAnimationFinished) { return; }

			if (InputHelper.GetButtonDown(InputAlias.Cancel))
			{
				Close();
				SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCloseMenu);
			}
			else if (InputHelper.GetButtonDown(InputAlias.InfoAndRemove))
			{
				if (pageController.PageIndex == 0)
				{
					observer.IsSceneActive = true;
					viewParent.SetActive(false);
					SceneSequencer.AddScene(menuCafeScene);
					SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kDecideMenuContents);
				}
			}
			else
			{
				pageController.StatusUpdate();
			}
		}

		private void OnDestroy()
		{
			if (observer != null)
			{
				observer.EndObserve();
			}
		}

		private void UnloadedCallback()
		{
			viewParent.SetActive(true);
		}

		private void StartResultView()
		{
			int mainQuestProgress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;
			var condition = SingletonMonoBehaviour<HelpTipsConditionRepository>.Instance.FindMatchTips(HelpTips.TriggerType.DailyResult, mainQuestProgress);
			if (condition != null)
			{
				SingletonMonoBehaviour<HelpTipsManager>.Instance.OnTrigger(HelpTips.TriggerType.DailyResult, DialogueManager.Timing.NoWait);
				// The animation waits for the tip to close, and the handler removes itself so it
				// runs once.
				HelpTipsManager.OnTipsClosed += StartFirstResultAnimation;
			}
			else
			{
				dailyResult.StartResultAnimation();
			}
		}

		private void StartFirstResultAnimation()
		{
			dailyResult.StartResultAnimation();
			HelpTipsManager.OnTipsClosed -= StartFirstResultAnimation;
		}
		
		private void CheckDebugAutoClose()
		{
			if (Debug.isDebugBuild)
			{
				timer += PauseManager.DeltaTime;
				if (timer >= ForceCloseTime)
				{
					SingletonMonoBehaviour<DialogueManager>.Instance.CancelAllDialogues();
					Close();
				}
			}
		}

		private void Close()
		{
			System.Action callback = () =>
			{
				// Runs after the fade-out: it clears the overlay flag and the blur, then unloads
				// this scene by its own path.
				SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene = false;
				SingletonMonoBehaviour<MenuBlurController>.Instance.BlurEffect(false);
				SceneSequencer.RemoveScene(this.gameObject.scene.path);
			};

			SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut(null, callback);
		}
	} // class MenuDailyResultManager
} // namespace BRIMELIN
