/*
 * Shares bundle files by lowered name: each Load, LoadAsync or Find adds one count to the entry
 * and returns a handle whose Dispose takes it back. The first count on an entry also takes handles
 * on its direct dependencies from the manifest, which recurse the same way. The last release
 * disposes those handles, while the file stays open until CleanupAll. Handles see an entry as
 * loaded only after its file and every dependency are loaded, which Update checks each frame and
 * CompleteLoad forces.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// アセットバンドルを参照カウントで管理する
	/// Load/LoadAsync/Findは参照(AssetBundleReference)を返し、参照ごとにカウントが増える。
	/// 参照がDisposeされてカウントが0になったバンドルは依存バンドルの参照を手放し、
	/// CleanupAllで解放される(常駐指定のものは解放しない)。
	/// 依存関係はマニフェスト(AssetBundleManifest)から得て、依存バンドルも再帰的に読み込む。
	/// </summary>
	public class AssetBundleRepository : SingletonMonoBehaviour<AssetBundleRepository>
	{
		// マニフェストを持つバンドル名とアセット名
		private const string ManifestAssetBundleName = "assetbundles";
		private const string ManifestAssetName = "AssetBundleManifest";

		/// <summary>
		/// dependencies holds handles this entry owns; loaded is what handles report, and it can
		/// lag the file being ready by a frame.
		/// </summary>
		private class Entry
		{
			public AssetBundleEntity entity;
			public int referenceCount;
			public bool resident;
			public bool loaded;
			public List<AssetBundleReference> dependencies = new List<AssetBundleReference>();
		}

		/// <summary>
		/// エディタでバンドルを作らずに実行する設定(エディタは無いので常にファイルから読む)
		/// </summary>
		public static bool SimulateAssetBundleInEditor { get; set; }

		private Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
		private AssetBundleManifest manifest;
		private bool manifestLoaded = false;

		/// <summary>
		/// 同期読み込み
		/// </summary>
		public AssetBundleReference Load(string assetBundleName, bool loadDependencies)
		{
			// Acquire adds the count and the returned handle adds none, so one Load pairs with one
			// Dispose.
			Acquire(assetBundleName, loadDependencies, false);
			// 非同期読み込み中のものもここで読み込みを終わらせる
			CompleteLoad(Key(assetBundleName));
			return new AssetBundleReference(this, Key(assetBundleName));
		}

		/// <summary>
		/// 非同期読み込み(AssetBundleReference.LoadWaitで完了を待つ)
		/// </summary>
		public AssetBundleReference LoadAsync(string assetBundleName, bool loadDependencies)
		{
			Acquire(assetBundleName, loadDependencies, true);
			return new AssetBundleReference(this, Key(assetBundleName));
		}

		/// <summary>
		/// 参照されているバンドルの参照を新たに得る。参照が無ければnull。
		/// </summary>
		public AssetBundleReference Find(string assetBundleName)
		{
			Entry entry = FindEntry(Key(assetBundleName));
			// An entry left at zero while awaiting CleanupAll gives null here, though Load or
			// LoadAsync would reuse it; Find takes no dependency handles.
			if (entry == null || entry.referenceCount <= 0)
			{
				return null;
			}
			entry.referenceCount++;
			return new AssetBundleReference(this, Key(assetBundleName));
		}

		public int GetReferenceCount(string assetBundleName)
		{
			Entry entry = FindEntry(Key(assetBundleName));
			return (entry != null) ? entry.referenceCount : 0;
		}

		/// <summary>
		/// 参照の無い(常駐でない)バンドルを解放する
		/// </summary>
		public void CleanupAll()
		{
			// Keys are removed after the loop because a Dictionary cannot be changed while it is
			// being enumerated.
			List<string> removeKeys = new List<string>();
			foreach (KeyValuePair<string, Entry> pair in this.entries)
			{
				if (pair.Value.referenceCount <= 0 && !pair.Value.resident)
				{
					pair.Value.entity.Unload(false);
					removeKeys.Add(pair.Key);
				}
			}
			foreach (string key in removeKeys)
			{
				this.entries.Remove(key);
			}
		}

		public void MemoryLog()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("AssetBundleRepository: {0} bundles\n", this.entries.Count);
			foreach (KeyValuePair<string, Entry> pair in this.entries)
			{
				builder.AppendFormat("{0}: ref {1}{2}{3}\n", pair.Key, pair.Value.referenceCount,
					pair.Value.loaded ? string.Empty : " (loading)",
					pair.Value.resident ? " (resident)" : string.Empty);
			}
			Debug.Log(builder.ToString());
		}

		void Update()
		{
			// 非同期読み込みは読み込みが終わった次のフレームから使えるようにする
			foreach (Entry entry in this.entries.Values)
			{
				// Dependencies are judged by their handles' loaded flags, which may or may not
				// have been set earlier in this same loop, so a chain of dependencies may take one
				// frame per level to become loaded.
				if (!entry.loaded && !entry.entity.IsLoading && AllDependenciesLoaded(entry))
				{
					entry.loaded = true;
				}
			}
		}

		void OnDestroy()
		{
			// Unless this object is the one held in instance, the shared entries are left
			// untouched.
			if (instance != this)
			{
				return;
			}
			foreach (Entry entry in this.entries.Values)
			{
				entry.entity.Unload(false);
			}
			this.entries.Clear();
		}

		//=== AssetBundleReferenceから使う

		internal AssetBundle GetAssetBundle(string key)
		{
			Entry entry = FindEntry(key);
			if (entry == null || !entry.loaded)
			{
				return null;
			}
			return entry.entity.AssetBundle;
		}

		internal bool IsLoaded(string key)
		{
			Entry entry = FindEntry(key);
			return entry != null && entry.loaded;
		}

		internal void CompleteLoad(string key)
		{
			Entry entry = FindEntry(key);
			if (entry == null || entry.loaded)
			{
				return;
			}
			entry.entity.CompleteLoad();
			entry.loaded = true;
			// Each dependency handle recurses into its own dependencies, so one call finishes the
			// whole tree.
			foreach (AssetBundleReference dependency in entry.dependencies)
			{
				dependency.CompleteLoad();
			}
		}

		internal void SetResident(string key, bool resident)
		{
			Entry entry = FindEntry(key);
			if (entry != null)
			{
				entry.resident = resident;
			}
		}

		internal bool IsResident(string key)
		{
			Entry entry = FindEntry(key);
			return entry != null && entry.resident;
		}

		internal void Release(string key)
		{
			Entry entry = FindEntry(key);
			// Keys already removed by CleanupAll and counts already at zero are ignored, so counts
			// never go negative.
			if (entry == null || entry.referenceCount <= 0)
			{
				return;
			}

			entry.referenceCount--;
			if (entry.referenceCount == 0)
			{
				// 依存先は参照が無くなった時点で手放す(バンドル本体はCleanupAllまで残す)
				List<AssetBundleReference> dependencies = entry.dependencies;
				// The list is swapped before the handles are disposed, so a reacquire sees an
				// empty list and fills it again when its count returns to one.
				entry.dependencies = new List<AssetBundleReference>();
				foreach (AssetBundleReference dependency in dependencies)
				{
					dependency.Dispose();
				}
			}
		}

		//=== 内部

		private static string Key(string assetBundleName)
		{
			return assetBundleName.ToLower();
		}

		private Entry FindEntry(string key)
		{
			Entry entry;
			return this.entries.TryGetValue(key, out entry) ? entry : null;
		}

		private Entry Acquire(string assetBundleName, bool loadDependencies, bool async)
		{
			string key = Key(assetBundleName);
			Entry entry = FindEntry(key);
			if (entry == null)
			{
				entry = new Entry();
				// The entity keeps the mode of the first acquire; a synchronous Load of a bundle
				// still loading asynchronously relies on CompleteLoad to finish it.
				entry.entity = new AssetBundleEntity(key, async);
				this.entries.Add(key, entry);
			}

			entry.referenceCount++;
			// Dependencies are taken only on the step to one reference, matching Release disposing
			// them on the step to zero; later references share them.
			if (entry.referenceCount == 1 && loadDependencies)
			{
				foreach (string dependency in GetDirectDependencies(key))
				{
					entry.dependencies.Add(async ? LoadAsync(dependency, true) : Load(dependency, true));
				}
			}
			return entry;
		}

		private bool AllDependenciesLoaded(Entry entry)
		{
			foreach (AssetBundleReference dependency in entry.dependencies)
			{
				if (!dependency.Loaded)
				{
					return false;
				}
			}
			return true;
		}

		private string[] GetDirectDependencies(string key)
		{
			if (!this.manifestLoaded)
			{
				// Marked before opening, so the manifest is looked up only once; if its bundle or
				// asset is missing, every bundle is treated as having no dependencies.
				this.manifestLoaded = true;
				AssetBundleEntity manifestEntity = new AssetBundleEntity(ManifestAssetBundleName);
				this.manifest = manifestEntity.LoadAsset<AssetBundleManifest>(ManifestAssetName);
			}

			if (this.manifest == null)
			{
				return new string[0];
			}
			return this.manifest.GetDirectDependencies(key);
		}
	}
}
