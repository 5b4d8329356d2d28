/*
 * Waits until both the startup prefab loader and the scene sequencer have finished loading. It
 * then waits waitSeconds of unscaled real time and asks SceneSequencer to change to nextScene.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN {
	public class TestSceneChanger : MonoBehaviour {
		[SerializeField]
		private SceneList nextScene;
		[SerializeField]
		private float waitSeconds = 5.0f;
		private void Start() {
			StartCoroutine(ChangeScene());
		}

		private IEnumerator ChangeScene() {
			yield return new WaitUntil(() => {
				return !GameStartPrefabInstantiator.Instance.IsLoading;
			});
			yield return new WaitUntil(() => {
				return !SceneSequencer.Instance.IsLoading;
			});
			yield return new WaitForSecondsRealtime(waitSeconds);
			SceneSequencer.Instance.StartChangeScene(nextScene);
		}
	}
}
