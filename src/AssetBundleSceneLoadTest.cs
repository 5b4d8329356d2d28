/*
 * Loads the bundle named in the inspector through AssetBundleLoader, then loads each scene it
 * holds additively, one at a time, and finally unloads the bundle.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
	public class AssetBundleSceneLoadTest : MonoBehaviour
	{
		public string assetBundleName;

		private void Start()
		{
			StartCoroutine (LoadAssetBundle());
		}

		void Update()
		{
		}

		public IEnumerator LoadAssetBundle()
		{
			// アセットバンドルローダー作成
			AssetBundleLoader loader = new AssetBundleLoader();
			{
				var loadResult = new AssetBundleLoadResult();
				yield return loader.LoadAsync(assetBundleName, loadResult);
				// アセットからシーンリストを得る
				string[] scenePaths = loadResult.assetBundle.GetAllScenePaths ();
				foreach (var scenePath in scenePaths)
				{
					Debug.Log (scenePath);
					// Scenes are loaded by bare name, e.g. "Assets/Scenes/Main.unity" becomes
					// "Main".
					string sceneName = Path.GetFileNameWithoutExtension (scenePath);
					// Additiveに指定したらLoadScene実行時に表示される
					var asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
					yield return asyncOperation;
				}
				// Passing false keeps objects that are already loaded, so the additive scenes stay
				// intact.
				loadResult.assetBundle.Unload (false);
			}
		}
	}
}
