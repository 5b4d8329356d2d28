// Stand-in for the Unity engine (UnityEngine.AssetBundle, AssetBundleManifest): bundles are looked up in a
// registry that the host fills (bundle file path -> assets by name).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		sealed class Entry
		{
			public string name;
			public Object asset;
		}

		static readonly object gate = new object();
		static readonly Dictionary<string, List<Entry>> registry = new Dictionary<string, List<Entry>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);

		string path;
		List<Entry> entries;

		static AssetBundle()
		{
			PlayerLoopHooks.EngineReset += ClearRegistry;
		}

		AssetBundle()
		{
		}

		/// <summary>Host side (not Unity API): put an asset into the bundle file at bundlePath under assetName
		/// (Unity lists names as lower-case asset paths, e.g. "assets/ui/icon.png"). A name ending in ".unity"
		/// with a null asset declares a scene of a scene bundle (see GetAllScenePaths).</summary>
		public static void Register(string bundlePath, string assetName, Object asset)
		{
			lock (gate)
			{
				List<Entry> list;
				string key = FullPath(bundlePath);
				if (!registry.TryGetValue(key, out list)) registry[key] = list = new List<Entry>();
				list.Add(new Entry { name = assetName, asset = asset });
			}
		}

		/// <summary>Host side (not Unity API): forget every registered bundle and every loaded one (EngineHost.Reset does it too).</summary>
		public static void ClearRegistry()
		{
			lock (gate)
			{
				registry.Clear();
				loaded.Clear();
			}
		}

		static string FullPath(string p) { return Path.GetFullPath(p).Replace('\\', '/'); }

		/// <summary>Null, with an error, when nothing is registered at the path or the bundle is loaded already.</summary>
		public static AssetBundle LoadFromFile(string path)
		{
			lock (gate)
			{
				string key = FullPath(path);
				List<Entry> list;
				if (!registry.TryGetValue(key, out list))
				{
					Debug.LogError("Unable to open archive file: " + path);
					return null;
				}
				AssetBundle existing;
				if (loaded.TryGetValue(key, out existing) && existing != null)
				{
					Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
					return null;
				}
				AssetBundle bundle = new AssetBundle { path = key, entries = list };
				bundle.name = Path.GetFileName(key);
				loaded[key] = bundle;
				return bundle;
			}
		}

		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
		public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) { return LoadFromFile(path); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return LoadFromFileAsync(path); }

		static bool Matches(Entry e, string name)
		{
			if (string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase)) return true;
			string file = Path.GetFileName(e.name);
			return string.Equals(file, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase);
		}

		List<Entry> Entries()
		{
			lock (gate)
			{
				return new List<Entry>(entries);
			}
		}

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

		public Object LoadAsset(string name, Type type)
		{
			foreach (Entry e in Entries())
			{
				if (Matches(e, name) && e.asset != null && type.IsInstanceOfType(e.asset)) return e.asset;
			}
			return null;
		}

		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(new[] { LoadAsset(name, type) }); }

		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }

		public T[] LoadAllAssets<T>() where T : Object
		{
			Object[] all = LoadAllAssets(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}

		public Object[] LoadAllAssets(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (Entry e in Entries())
			{
				if (e.asset != null && type.IsInstanceOfType(e.asset)) result.Add(e.asset);
			}
			return result.ToArray();
		}

		static bool IsScene(Entry e) { return e.name.EndsWith(".unity", StringComparison.OrdinalIgnoreCase); }

		public string[] GetAllAssetNames()
		{
			List<string> names = new List<string>();
			foreach (Entry e in Entries())
			{
				if (!IsScene(e) && !names.Contains(e.name)) names.Add(e.name);
			}
			return names.ToArray();
		}

		public string[] GetAllScenePaths()
		{
			List<string> names = new List<string>();
			foreach (Entry e in Entries())
			{
				if (IsScene(e) && !names.Contains(e.name)) names.Add(e.name);
			}
			return names.ToArray();
		}

		/// <summary>The bundle's name (src calls it so; the same as name here).</summary>
		public string assetBundleName { get { return name; } }

		public bool Contains(string name)
		{
			foreach (Entry e in Entries())
			{
				if (Matches(e, name)) return true;
			}
			return false;
		}

		/// <summary>The bundle becomes null; its assets (the host's registered objects) are kept.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			lock (gate)
			{
				AssetBundle current;
				if (loaded.TryGetValue(path, out current) && ReferenceEquals(current, this)) loaded.Remove(path);
			}
			DestroyImmediate(this);
		}
	}

	/// <summary>The dependency table of a set of bundles. The host makes one, fills it with AddBundle and
	/// registers it as an asset of the manifest bundle (Unity names that asset "AssetBundleManifest").</summary>
	public class AssetBundleManifest : Object
	{
		readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Host side (not Unity API).</summary>
		public AssetBundleManifest()
		{
			name = "AssetBundleManifest";
		}

		/// <summary>Host side (not Unity API): a bundle and the bundles it depends on directly.</summary>
		public void AddBundle(string assetBundleName, params string[] directDependencies)
		{
			dependencies[assetBundleName] = directDependencies ?? new string[0];
		}

		public string[] GetAllAssetBundles() { return new List<string>(dependencies.Keys).ToArray(); }

		public string[] GetDirectDependencies(string assetBundleName)
		{
			string[] list;
			return dependencies.TryGetValue(assetBundleName, out list) ? (string[])list.Clone() : new string[0];
		}

		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> result = new List<string>();
			Stack<string> todo = new Stack<string>(GetDirectDependencies(assetBundleName));
			while (todo.Count > 0)
			{
				string d = todo.Pop();
				if (result.Contains(d) || string.Equals(d, assetBundleName, StringComparison.OrdinalIgnoreCase)) continue;
				result.Add(d);
				foreach (string next in GetDirectDependencies(d)) todo.Push(next);
			}
			return result.ToArray();
		}
	}
}
