/*
 * Coroutine that opens a bundle file asynchronously and, once the request has finished, stores the
 * bundle in the caller's result object; nothing counts references to it or unloads it.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// AssetBundleLoader.LoadAsyncの結果
	/// </summary>
	public class AssetBundleLoadResult
	{
		public AssetBundle assetBundle;
	}

	/// <summary>
	/// アセットバンドルを参照カウント無しで非同期に読み込む(テスト用)
	/// </summary>
	public class AssetBundleLoader
	{
		public IEnumerator LoadAsync(string assetBundleName, AssetBundleLoadResult result)
		{
			AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(AssetBundleEntity.GetPath(assetBundleName));
			yield return request;
			result.assetBundle = request.assetBundle;
		}
	}
}
