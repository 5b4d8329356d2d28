/*
 * After prefab instantiation and any SceneSequencer load have finished, ChangeScene waits
 * waitSeconds of real time. If the object has a FieldActionSceneExit, it then passes that exit's
 * RelocatorName to SceneSequencer and starts a transition to its NextScene.
 */
using BRIMELIN.Localize;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// 自動シーン置き換えコンポーネント
	/// </summary>
	public class AutoSceneChanger : MonoBehaviour
	{
		/// <summary>
		/// Real-time delay, unaffected by Time.timeScale, counted only after both waits end.
		/// </summary>
		[SerializeField]
		private float waitSeconds = 5f;

		void Start()
		{
			StartCoroutine(ChangeScene());
		}

		private System.Collections.IEnumerator ChangeScene()
		{
			yield return new WaitUntil(() => { return !SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading; });
			yield return new WaitUntil(() => { return !SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading; });
			yield return new WaitForSecondsRealtime(waitSeconds);
			FieldActionSceneExit sceneExit = GetComponent<FieldActionSceneExit>();
			if (sceneExit)
			{
				// Set before StartChangeScene so the name is already in place when the load reads
				// it.
				SingletonMonoBehaviour<SceneSequencer>.Instance.RelocatorName = sceneExit.RelocatorName;
				SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(sceneExit.NextScene);
			}
		}
	}
}
