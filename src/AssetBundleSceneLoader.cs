/*
 * Coroutine that waits for the scene's bundle and its dependencies through the repository when the
 * scene comes from a bundle, then loads the scene additively. Progress is reported every frame.
 * The bundle handle is disposed at the end, including when the scene is not found.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
	/// <summary>
	/// シーンを追加ロードする
	/// アセットバンドルに入っているシーン(バンドル名「scenes/シーン名」)は先にバンドルを読み込む。
	/// 読み込みが90%まで進んだらbeforeActivationを呼んでからアクティベーションし、終わったらafterActivationを呼ぶ。
	/// </summary>
	public class AssetBundleSceneLoader
	{
		private const string SceneAssetBundlePrefix = "scenes/";

		// 読み込みが終わり、アクティベーション待ちになった時のAsyncOperation.progress
		private const float ActivationProgress = 0.9f;

		public static bool IsSceneAssetBnndle(string assetBundleName)
		{
			return assetBundleName.StartsWith(SceneAssetBundlePrefix, StringComparison.OrdinalIgnoreCase);
		}

		public static string AssetBundleNameToSceneName(string assetBundleName)
		{
			// Keeps the text after the last slash, so "scenes/Town" gives "Town"; a name without a
			// slash is returned whole because LastIndexOf gives -1.
			return assetBundleName.Substring(assetBundleName.LastIndexOf('/') + 1);
		}

		private static string SceneNameToAssetBundleName(string sceneName)
		{
			return (SceneAssetBundlePrefix + sceneName).ToLower();
		}

		public IEnumerator LoadAddScene(string sceneName, Action beforeActivation, Action afterActivation, Action<float> onProgress, bool isAssetBundleScene, bool allowSceneActivation)
		{
			AssetBundleReference sceneAssetBundle = null;
			if (isAssetBundleScene)
			{
				sceneAssetBundle = SingletonMonoBehaviour<AssetBundleRepository>.Instance.LoadAsync(SceneNameToAssetBundleName(sceneName), true);
				yield return sceneAssetBundle.LoadWait();
			}

			AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			if (operation == null)
			{
				Debug.LogError("AssetBundleSceneLoader: scene not found. " + sceneName);
			}
			else
			{
				operation.allowSceneActivation = allowSceneActivation;
				// When allowSceneActivation is true the operation need not stop at 0.9, so the
				// isDone test ends the loop either way, and beforeActivation then runs after the
				// scene is already active.
				while (!operation.isDone && operation.progress < ActivationProgress)
				{
					Progress(onProgress, operation.progress);
					yield return null;
				}

				if (beforeActivation != null)
				{
					beforeActivation();
				}
				operation.allowSceneActivation = true;
				while (!operation.isDone)
				{
					Progress(onProgress, operation.progress);
					yield return null;
				}
				// Forces a final report of 1 so listeners see completion even if the last progress
				// read was lower.
				Progress(onProgress, 1f);
				if (afterActivation != null)
				{
					afterActivation();
				}
			}

			// シーンのオブジェクトは生成済みなのでバンドルは手放す
			if (sceneAssetBundle != null)
			{
				sceneAssetBundle.Dispose();
			}
		}

		private static void Progress(Action<float> onProgress, float progress)
		{
			if (onProgress != null)
			{
				onProgress(progress);
			}
		}
	}
}
