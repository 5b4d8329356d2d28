/*
 * Integration test for AssetBundleRepository's reference counting, started as a coroutine from
 * Start: SingleReferenceTest and then SpawnerTest each run to completion in turn, and after a
 * one-second wait the test passes. Every step goes through the repository singleton. There,
 * LoadAsync, and Find on a loaded name, add one reference each, Dispose removes one, and a name
 * whose count reaches zero is no longer found.
 */
using UnityEngine;
using System.Collections;

namespace BRIMELIN
{
	public class AssetBundleRepositoryTest : MonoBehaviour
	{
		void Start()
		{
			StartCoroutine (LoadAssetBundle());
		}

		public IEnumerator LoadAssetBundle()
		{
			yield return SingleReferenceTest ();
			yield return SpawnerTest ();
			yield return new WaitForSeconds (1);
			IntegrationTest.Pass ();
			yield return null;
		}

		IEnumerator SingleReferenceTest()
		{
			var assetBundleName = "test/singlereferencetest";
			{
				var refrence = SingletonMonoBehaviour<AssetBundleRepository>.Instance.LoadAsync (assetBundleName, true);
				// LoadAsync hands back a reference at once while loading goes on asynchronously,
				// so Loaded stays false until LoadWait completes.
				IntegrationTest.Assert (refrence.Loaded == false, "未ロード");
				yield return refrence.LoadWait ();
				IntegrationTest.Assert (refrence.Loaded == true, "ロード済み");
				IntegrationTest.Assert (refrence.AssetBundle != null, "AssetBunlde != null");
				// Disposing releases the reference: its AssetBundle becomes null and Loaded
				// reverts to false, as the next two asserts require.
				refrence.Dispose ();
				IntegrationTest.Assert (refrence.AssetBundle == null, "AssetBunlde == null");
				IntegrationTest.Assert (refrence.Loaded == false, "破棄後ロード済み");
				yield return refrence.LoadWait ();
			}
			{
				var refrence = SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (assetBundleName);
				IntegrationTest.Assert (refrence == null, "見つからないはず");
				// The first block's Dispose dropped the only reference, so the name is unknown and
				// its count is 0.
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount(assetBundleName) == 0, "参照カウント");
				// Three LoadAsync calls on one name share the entry and raise its count 1, 2, 3
				// before any load has finished.
				var refrence1 = SingletonMonoBehaviour<AssetBundleRepository>.Instance.LoadAsync (assetBundleName, true);
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (assetBundleName) == 1, "参照カウント");
				var refrence2 = SingletonMonoBehaviour<AssetBundleRepository>.Instance.LoadAsync (assetBundleName, true);
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (assetBundleName) == 2, "参照カウント");
				var refrence3 = SingletonMonoBehaviour<AssetBundleRepository>.Instance.LoadAsync (assetBundleName, true);
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (assetBundleName) == 3, "参照カウント");
				yield return refrence1.LoadWait ();
				// Waiting on one reference completes the shared load without changing the count.
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (assetBundleName) == 3, "参照カウント");
				// Releasing in reverse order lowers the count 3, 2, 1, and the last Dispose brings
				// it to 0.
				refrence3.Dispose ();
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (assetBundleName) == 2, "参照カウント");
				refrence2.Dispose ();
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (assetBundleName) == 1, "参照カウント");
				refrence1.Dispose ();
			}
			IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (assetBundleName) == 0, "参照カウント");
			{
				var refrence = SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (assetBundleName);
				IntegrationTest.Assert (refrence == null, "見つからないはず");
			}
			yield return null;
		}

		/// <summary>
		/// スポナーのテスト(シーンに置くオブジェクトをテストする)
		/// </summary>
		/// <returns>The test.</returns>
		IEnumerator SpawnerTest()
		{
			var spanwersName = "test/spawners";
			var paramsName = "test/spawnparams";
			var prefabsName = "test/spawnprefabs";

			// シミュレーター実行はスキップ
			if (AssetBundleRepository.SimulateAssetBundleInEditor)
			{
				// Ending here sends LoadAssetBundle straight on to its wait and Pass.
				yield break;
			}
			{
				var spawners = SingletonMonoBehaviour<AssetBundleRepository>.Instance.LoadAsync (spanwersName, true);
				yield return spawners.LoadWait ();
				// Loading only spawners is expected to bring in spawnparams once and spawnprefabs
				// twice, so dependencies are counted once per bundle that needs them.
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (spanwersName) == 1, "参照カウント");
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (paramsName) == 1, "参照カウント");
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (prefabsName) == 2, "参照カウント");
				// Find on an already loaded bundle adds a reference: spawnparams goes from 1 to 2,
				// spawnprefabs from 2 to 3.
				var spawnparams = SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (paramsName);
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (paramsName) == 2, "参照カウント");
				var prefabs = SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (prefabsName);
				IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (prefabsName) == 3, "参照カウント");
				{
					// スポナーが持っているパラメータとプレハブをシーンに仕掛けて生成
					GameObject[] gameObjets = spawners.AssetBundle.LoadAllAssets<GameObject> ();
					foreach (var g in gameObjets)
					{
						GameObject.Instantiate<GameObject>(g);
					}
					// スポナーを破棄
					spawners.Dispose ();
					// リフランスカウントはオブジェクトが参照してるので増えてる
					IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (spanwersName) == null, "見つからないはず");
					// Disposing spawners drops the references it held: spawnprefabs goes from 3 to
					// 2 and spawnparams from 2 to 1.
					IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (prefabsName) == 2, "参照カウント");
					IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (paramsName) == 1, "参照カウント");
					prefabs.Dispose ();
					// オブジェクトが参照してるので依然はえてる
					IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.GetReferenceCount (prefabsName) == 1, "参照カウント");
					// Releasing spawnparams also drops its hold on spawnprefabs, so after this
					// both names are gone.
					spawnparams.Dispose ();
					// リフランスカウントはオブジェクトが参照してるので増えてる
					IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (prefabsName) == null, "見つからないはず");
					IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (paramsName) == null, "見つからないはず");
					{
						// もう一度ロードしてみて、リフランスカウント切れのオブジェクトがない事を確認してスポナーを再展開する
						var instantiateObjectCheck = SingletonMonoBehaviour<AssetBundleRepository>.Instance.LoadAsync (spanwersName, true);
						yield return instantiateObjectCheck.LoadWait ();
						{
							// The reload must succeed and instantiate again even though objects
							// from the first load are still in the scene.
							gameObjets = instantiateObjectCheck.AssetBundle.LoadAllAssets<GameObject> ();
							foreach (var g in gameObjets)
							{
								GameObject.Instantiate<GameObject>(g);
							}
							// This was the only reference, so the dependency bundles it pulled in
							// are released with it, as the three asserts check.
							instantiateObjectCheck.Dispose ();
							// リフランスカウントはオブジェクトが参照してるので増えてる
							IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (spanwersName) == null, "見つからないはず");
							IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (prefabsName) == null, "見つからないはず");
							IntegrationTest.Assert (SingletonMonoBehaviour<AssetBundleRepository>.Instance.Find (paramsName) == null, "見つからないはず");
						}
					}
				}
				yield return null;
			}
		}
	}
}
