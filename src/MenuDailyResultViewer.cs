/*
 * Opens the daily result scene and tracks whether it is showing and finished. ShowResultView loads
 * the scene directly if the player sleeper is running, and otherwise after a fade-out.
 * OnSceneUnloaded clears isShowing and sets isFinished once that scene unloads, after a fade-in
 * unless the sleeper is running.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
	public class MenuDailyResultViewer : SingletonMonoBehaviour<MenuDailyResultViewer>
	{
		[SerializeField, Scene]
		private string menuDailyResult;

        private static readonly string JingleSE = "JingleDailyResult";

		private bool isFinished;
		private bool isShowing;
		public bool IsFinished
		{
			get { return isFinished; }
			set { isFinished = false; }
		}
		public bool IsShowing
		{
			get { return isShowing; }
			set { isShowing = false; }
		}

		public void ShowResultView()
		{
			isFinished = false;
			SingletonMonoBehaviour<DialogueManager>.Instance.CancelAllDialogues();

			// While the sleeper runs, the scene is added without a fade of its own.
			if (SingletonMonoBehaviour<PlayerSleeper>.Instance.Running)
			{
				SceneSequencer.AddScene(menuDailyResult);
				isShowing = true;
			}
			else
			{
				System.Action callback = () =>
				{
					isShowing = true;
					SceneSequencer.AddScene(menuDailyResult);
				};
				SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut(null, callback);
			}

			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, JingleSE);
		}

		private void Start()
		{
			SceneSequencer.OnSceneUnloaded += OnSceneUnloaded;
		}
		
		private void OnDestroy()
		{
			SceneSequencer.OnSceneUnloaded -= OnSceneUnloaded;
		}

		private void OnSceneUnloaded(Scene scene)
		{
			// The result manager clears this flag just before removing its scene, so only unloads
			// that happen while the result screen is open are skipped.
			if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene) { return; }
			if (scene.path == menuDailyResult)
			{
				isShowing = false;

				if (!SingletonMonoBehaviour<PlayerSleeper>.Instance.Running)
				{
					System.Action callback = () =>
					{
						isFinished = true;
					};
					SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeIn(null, callback);
				}
				else
				{
					isFinished = true;
				}
			}
		}
	} // class MenuDailyResultViewer
} // namespace BRIMELIN
