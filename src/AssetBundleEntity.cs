/*
 * Opens one bundle file, either at once or asynchronously, and hands out its assets. An
 * asynchronous open keeps only the request. The first read of AssetBundle, which LoadAsset,
 * Contains and Unload all go through, forces that request to finish through CompleteLoad, so
 * callers always see either a bundle or null.
 */
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// 読み込んだアセットバンドル1つ
	/// バンドル名(例「localize/texts/ja」)からファイルを読み込み、その中のアセットを取り出す。
	/// 参照カウントはしない(共有するものはAssetBundleRepository経由で使う)。
	/// </summary>
	public class AssetBundleEntity
	{
		// バンドルファイルの置き場所(バンドル名はこの下の相対パス、小文字)
		private const string AssetBundleDirectory = "/StreamingAssets/AssetBundles/";

		private string assetBundleName;
		private AssetBundle assetBundle;
		private AssetBundleCreateRequest request;

		public AssetBundleEntity(string assetBundleName)
			: this(assetBundleName, false)
		{
		}

		public AssetBundleEntity(string assetBundleName, bool async)
		{
			// Lowered so that names differing only in case open the same file.
			this.assetBundleName = assetBundleName.ToLower();
			if (async)
			{
				this.request = AssetBundle.LoadFromFileAsync(GetPath(this.assetBundleName));
			}
			else
			{
				this.assetBundle = AssetBundle.LoadFromFile(GetPath(this.assetBundleName));
			}
		}

		public static string GetPath(string assetBundleName)
		{
			return Application.dataPath + AssetBundleDirectory + assetBundleName.ToLower();
		}

		/// <summary>
		/// 非同期読み込み中
		/// </summary>
		public bool IsLoading
		{
			get { return this.request != null && !this.request.isDone; }
		}

		/// <summary>
		/// 読み込んだバンドル(非同期読み込み中なら読み込みを終わらせる)。無ければnull。
		/// </summary>
		public AssetBundle AssetBundle
		{
			get
			{
				CompleteLoad();
				return this.assetBundle;
			}
		}

		/// <summary>
		/// 非同期読み込みを終わらせる
		/// </summary>
		public void CompleteLoad()
		{
			if (this.request != null)
			{
				// Reading the request's assetBundle before it is done makes Unity finish the load
				// immediately. Clearing the request afterwards turns IsLoading false and makes
				// later calls skip this step.
				this.assetBundle = this.request.assetBundle;
				this.request = null;
			}
		}

		public T LoadAsset<T>(string assetPath)
			where T : Object
		{
			AssetBundle bundle = AssetBundle;
			if (bundle == null)
			{
				return null;
			}
			return bundle.LoadAsset<T>(assetPath);
		}

		public bool Contains(string assetName)
		{
			AssetBundle bundle = AssetBundle;
			return bundle != null && bundle.Contains(assetName);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			AssetBundle bundle = AssetBundle;
			if (bundle != null)
			{
				bundle.Unload(unloadAllLoadedObjects);
			}
			// Cleared even when nothing was loaded, so later accessors return null rather than an
			// unloaded bundle.
			this.assetBundle = null;
		}
	}
}
