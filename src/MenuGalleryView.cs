/*
 * Runs the album menu opened as an overlay scene. Start sets the title and icon, pauses, blurs the
 * background and rebuilds the story list using the sort order and position saved from the last
 * visit. Update does nothing while a gallery replay runs. Cancel resumes play and removes the
 * scene. Decide does the same only after the story controller starts an event scene, first saving
 * the list index and sort type. Other input goes to the list, and the controller hints switch
 * between the story and gallery sets.
 */
namespace BRIMELIN
{
	using UnityEngine;
	using UnityEngine.SceneManagement;

	public class MenuGalleryView : MonoBehaviour
	{
		[SerializeField]
		private MenuStoryListController storyController = null;

		[SerializeField]
		private MenuCommonCanvasSetter canvasSetter = null;

		[SerializeField]
		private Sprite icon = null;

		/// <summary>
		/// Static, so the values outlive this scene's removal. Only a successful Decide updates
		/// them.
		/// </summary>
		private static int prevIndex = 0;

		private static MenuSortText.SortType prevSortType = MenuSortText.SortType.New;

		private void Start()
		{
			this.canvasSetter.MenuIcon.gameObject.SetActive(true);

			this.canvasSetter.MenuIcon.sprite = this.icon;

			this.canvasSetter.MainTitle.gameObject.SetActive(true);

			this.canvasSetter.MainTitle.SetTextID("MenuAlbum_Titile");

			SceneSequencer.Instance.IsOverlayUIScene = true;

			PauseManager.Instance.Pause();

			MenuBlurController.Instance.BlurEffect(true);

			this.storyController.InitStoryList(true);

			// The list is sorted before the start index is set, so the saved index refers to the
			// order it was saved in.
			this.storyController.Sort(MenuGalleryView.prevSortType);

			this.storyController.SetStartIndex(MenuGalleryView.prevIndex);

			bool isStoryOnly = this.storyController.IsCompletedTask();

			// IsCompletedTask chooses which hint set is shown.
			string inputUIName = isStoryOnly == false ? "MenuStory" : "MenuGallery";

			this.canvasSetter.InputUIChanger.SetControllerUIs(inputUIName);
		}

		/// <summary>
		/// Releases the story list whenever this component is disabled, which includes the scene
		/// being removed.
		/// </summary>
		private void OnDisable()
		{
			this.storyController.Dispose();
		}

		private void Update()
		{
			if (GallerySceneManager.Instance.IsGalleryMode)
			{
				return;
			}

			if (InputHelper.GetButtonDown(InputAlias.Cancel))
			{
				PauseManager.Instance.Resume();

				MenuBlurController.Instance.BlurEffect(false);

				SceneSequencer.Instance.IsOverlayUIScene = false;

				Scene scene = this.gameObject.scene;

				SceneSequencer.RemoveScene(scene.path);
			}
			else if (InputHelper.GetButtonDown(InputAlias.Decide))
			{
				// On failure the menu stays open, and the saved index and sort type are left as
				// they were.
				bool isSuccess = this.storyController.PlayEventScene();

				if (isSuccess == false)
				{
					return;
				}

				MenuGalleryView.prevIndex = this.storyController.CurrentListIndex;

				MenuGalleryView.prevSortType = this.storyController.SortText.CurrentType;

				PauseManager.Instance.Resume();

				MenuBlurController.Instance.BlurEffect(false);

				SceneSequencer.Instance.IsOverlayUIScene = false;

				SceneSequencer.RemoveScene(this.gameObject.scene.path);
			}
			else if (InputHelper.GetButtonDown(InputAlias.Sort))
			{
				this.storyController.Sort(MenuSortText.SortType.None);
			}
			else
			{
				this.storyController.ListUpdate();

				// The hints are refreshed only on frames where a repeat interval fires.
				if (InputHelper.Vertical.PressedInterval() == false && InputHelper.Horizontal.PressedInterval() == false)
				{
					return;
				}

				bool isStoryOnly = this.storyController.IsCompletedTask();

				string inputUIName = isStoryOnly == false ? "MenuStory" : "MenuGallery";

				this.canvasSetter.InputUIChanger.SetControllerUIs(inputUIName);
			}
		}
	}
}
