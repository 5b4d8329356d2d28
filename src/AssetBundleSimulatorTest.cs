/*
 * Test component whose Start runs a coroutine that only yields one frame. Its helpers assert,
 * against this object, that an AssetBundleEntity contains three test prefabs and lacks an unknown
 * name. They also check that loaded prefabs carry the expected AssetBundleTestMonoBehaviour
 * values.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;

namespace BRIMELIN
{
	public class AssetBundleSimulatorTest : MonoBehaviour
	{
		void Start()
		{
			StartCoroutine (LoadAssetBundle());
		}

		void Update()
		{
		}

		public IEnumerator LoadAssetBundle()
		{
			yield return null;
		}
		
		/// <summary>
		/// アセットバンドル含まれるアセットのテスト
		/// </summary>
		/// <param name="assetBundleEntity">Asset bundle entity.</param>
		void AssetBundleContainsTest(AssetBundleEntity assetBundleEntity)
		{
			// Each assert passes this test's gameObject as the context for its report.
			IntegrationTest.Assert (gameObject, assetBundleEntity.Contains("TestPrefab1"), "TestPrefab1 not find");
			IntegrationTest.Assert (gameObject, assetBundleEntity.Contains("TestPrefab2"), "TestPrefab2 not find");
			IntegrationTest.Assert (gameObject, assetBundleEntity.Contains("TestPrefab3"), "TestPrefab3 not find");
			IntegrationTest.Assert (gameObject, assetBundleEntity.Contains("NotFindObject") == false, "Find");
		}

		/// <summary>
		/// 読み込まれたプレハブのパラメータのテスト
		/// </summary>
		/// <param name="gameObj">Game object.</param>
		/// <param name="stringValue">String value.</param>
		/// <param name="intValue">Int value.</param>
		void ObjectValueTest(GameObject gameObj, string stringValue, int intValue)
		{
			// Checks run in order: the object exists, it has the component, then the string and
			// the int match.
			IntegrationTest.Assert (gameObject, gameObj != null);
			var assetBundleTestMonoBehaviour = gameObj.GetComponent<AssetBundleTestMonoBehaviour>();
			IntegrationTest.Assert (gameObject, assetBundleTestMonoBehaviour != null);
			IntegrationTest.Assert (gameObject, assetBundleTestMonoBehaviour.stringParam == stringValue);
			IntegrationTest.Assert (gameObject, assetBundleTestMonoBehaviour.intParam == intValue);
		}

		/// <summary>
		/// アセットから読み込んだオブジェクトのテスト
		/// </summary>
		/// <param name="objects">Asset objects.</param>
		void AssetObjectTest(UnityEngine.Object[] objects)
		{
			var list = Enumerable.ToList (objects);
			// List.Find returns null when no object has the name, and the first assert in
			// ObjectValueTest reports that; a match that is not a GameObject makes the cast throw.
			var prefab1 = (GameObject)list.Find(x => x.name == "TestPrefab1");
			var prefab2 = (GameObject)list.Find(x => x.name == "TestPrefab2");
			var prefab3 = (GameObject)list.Find(x => x.name == "TestPrefab3");
			// Each prefab is expected to carry its own distinct pair, so prefabs that were swapped
			// fail.
			ObjectValueTest (prefab1, "Hoge", 1);
			ObjectValueTest (prefab2, "Huga", 2);
			ObjectValueTest (prefab3, "Piyo", 3);
		}
	}
}
