/*
 * At start, a coroutine works through a serialized list of asset bundle names in order and skips
 * empty entries. Scene bundles are loaded additively, with progress reported to a load tracker and
 * the fade screen. Any other bundle is loaded through the repository and marked resident, and each
 * GameObject asset in it is instantiated and kept across scene loads. Finished turns true once the
 * whole list has been processed, and IsLoading is its inverse, so other code can poll either one
 * to wait for startup content.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BRIMELIN
{
    public class GameStartPrefabInstantiator : SingletonMonoBehaviour<GameStartPrefabInstantiator>
    {
        /// <summary>
        /// Entries are handled one at a time in list order. Each entry finishes loading before the
        /// next one starts.
        /// </summary>
        [SerializeField]
        private List<string> assetBundleNames;

        /// <summary>
        /// Set to true once, at the end of LoadAssetBundles. Nothing shown resets it.
        /// </summary>
        private bool finished = false;

        public bool Finished
        {
            get { return this.finished; }
        }

        public bool IsLoading
        {
            get { return !this.finished; }
        }

        // Use this for initialization
        void Start()
        {
            StartCoroutine(this.LoadAssetBundles());
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// Runs only after the bundle reference has finished loading, because it reads the asset
        /// names straight from the loaded bundle.
        /// </summary>
        private IEnumerator LoadAllPrefabs(AssetBundleReference assetBundleRef)
        {
            string[] names = assetBundleRef.AssetBundle.GetAllAssetNames();

            // An empty bundle is only logged. The loop then does nothing, and loading of the
            // remaining bundles continues.
            if (names.Length == 0)
            {
                Debug.LogError("AssetBundle Object is Empty. " + assetBundleRef.AssetBundle.assetBundleName);
            }

            foreach (var name in names)
            {
                SingletonMonoBehaviour<AssetBundleRepository>.Instance.MemoryLog();
                var prefab = assetBundleRef.AssetBundle.LoadAsset<GameObject>(name);
                // LoadAsset<GameObject> returns null for assets that are not GameObjects, so those
                // assets are skipped.
                if (prefab != null)
                {
                    var instance = Instantiate(prefab);
                    // Instances survive later scene changes.
                    DontDestroyOnLoad(instance.gameObject);
                }
            }

            // All instantiation happens synchronously in a single frame. This yield only ends the
            // coroutine.
            yield return null;
        }

        private IEnumerator LoadAssetBundles()
        {
            foreach (var assetBundleName in this.assetBundleNames)
            {
                if (string.IsNullOrEmpty(assetBundleName))
                {
                    continue;
                }

                if (AssetBundleSceneLoader.IsSceneAssetBnndle(assetBundleName))
                {
                    // Yielding the nested enumerator makes Unity run the scene load to completion
                    // before the next name is handled.
                    yield return this.LoadAddScene(assetBundleName);
                }
                else
                {
                    var assetBundleRef = SingletonMonoBehaviour<AssetBundleRepository>.Instance.LoadAsync(assetBundleName, true);
                    assetBundleRef.Resident = true;
                    // Waits for the asynchronous load, so that LoadAllPrefabs sees a loaded
                    // bundle.
                    yield return assetBundleRef.LoadWait();
                    yield return this.LoadAllPrefabs(assetBundleRef);
                }
            }

            // すべてのAssetBundleのロード完了待ち
            this.finished = true;
            Debug.Log("GameStartPrefabInstantiator: LoadAssetBundles finished.");
        }

        private IEnumerator LoadAddScene(string assetBundleName)
        {
            var sceneName = AssetBundleSceneLoader.AssetBundleNameToSceneName(assetBundleName);
            var sceneLoader = new AssetBundleSceneLoader();
            var sceneLoadTracker = new SceneLoadTracker();
            yield return sceneLoader.LoadAddScene(
                sceneName,
                () => sceneLoadTracker.BeforeActivation(),
                () => sceneLoadTracker.AfterActivation(),
                (progress) =>
                {
                    sceneLoadTracker.UpdateProgress(progress);
                    // The same progress value also drives the fade screen, so the transition shows
                    // loading progress.
                    SingletonMonoBehaviour<TransitionFadeScreen>.Instance.UpdateProgress(progress);
                },
                true,
                false);
        }
    }
}
