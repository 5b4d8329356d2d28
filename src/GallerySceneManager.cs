/*
 * Plays a list of scenes in order as a gallery replay, then returns the player to the daily cafe
 * scene. PlayGallery stores the list, the progress value and the current weather, then starts the
 * first scene. Each ConversationOnFinished call advances one step. After the last scene, the saved
 * weather is set again, the start point is set and gallery mode ends.
 */
namespace BRIMELIN
{
	using UnityEngine;
	using UnityEngine.SceneManagement;

	public class GallerySceneManager : SingletonMonoBehaviour<GallerySceneManager>
	{
		private WeatherType weather;

		private SceneList[] scenes;

		private int currentIndex;

		private int galleryProgress;

		private bool isGalleryMode;

		[SerializeField]
		private string playerStartPointName = "Album";

		public bool IsGalleryMode
		{
			get
			{
				return this.isGalleryMode;
			}

			set
			{
				this.isGalleryMode = value;
			}
		}

		public int GalleryProgress
		{
			get
			{
				return this.galleryProgress;
			}
		}

		public void PlayGallery(SceneList[] scenes, int progress)
		{
			// A replay already in progress, or a null or empty list, is ignored, so the index
			// never starts past the end of the list.
			if (this.isGalleryMode)
			{
				return;
			}

			if (scenes == null || scenes.Length == 0)
			{
				return;
			}

			this.isGalleryMode = true;

			this.currentIndex = 0;

			this.scenes = scenes;

			this.galleryProgress = progress;

			this.weather = Weather.Instance.CurrentWeather;

			SceneSequencer.Instance.StartChangeScene(scenes[this.currentIndex]);
		}

		public void ConversationOnFinished()
		{
			++this.currentIndex;

			if (this.currentIndex >= this.scenes.Length)
			{
				Weather.Instance.IsForceChange = true;
				Weather.Instance.SetWeather(this.weather);

				SceneList shiryu_scene = SceneSequencer.Instance.cafeDailyScene;

				SceneSequencer.Instance.PlayerStartPointName = this.playerStartPointName;
				SceneSequencer.Instance.StartChangeScene(shiryu_scene);

				this.isGalleryMode = false;
			}
			else
			{
				SceneSequencer.Instance.StartChangeScene(this.scenes[this.currentIndex]);
			}
		}
	}
}
