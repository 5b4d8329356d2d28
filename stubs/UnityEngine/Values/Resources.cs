// Stand-in for the Unity engine (UnityEngine.Resources, ResourceRequest): loads from a registry that
// the host fills (no asset data is in the repository).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly object gate = new object();
		static readonly Dictionary<string, List<Object>> registry = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

		static Resources()
		{
			PlayerLoopHooks.EngineReset += ClearRegistry;
		}

		/// <summary>Host side (not Unity API): make an asset loadable under a Resources path
		/// ("Folder/Name", with or without extension; several assets of different types may share one).</summary>
		public static void Register(string path, Object asset)
		{
			lock (gate)
			{
				foreach (string key in Keys(path))
				{
					List<Object> list;
					if (!registry.TryGetValue(key, out list)) registry[key] = list = new List<Object>();
					if (!list.Contains(asset)) list.Add(asset);
				}
			}
		}

		/// <summary>Host side (not Unity API): forget every registered asset (EngineHost.Reset does it too).</summary>
		public static void ClearRegistry()
		{
			lock (gate)
			{
				registry.Clear();
			}
		}

		static IEnumerable<string> Keys(string path)
		{
			string p = Normalize(path);
			yield return p;
			int dot = p.LastIndexOf('.');
			if (dot > p.LastIndexOf('/') + 1) yield return p.Substring(0, dot);
		}

		static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		static bool Alive(Object o) { return o != null; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			lock (gate)
			{
				List<Object> list;
				if (!registry.TryGetValue(Normalize(path), out list)) return null;
				foreach (Object o in list)
				{
					if (Alive(o) && systemTypeInstance.IsInstanceOfType(o)) return o;
				}
				return null;
			}
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}

		/// <summary>Every registered asset at the path or in the folder below it.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string folder = Normalize(path);
			List<Object> result = new List<Object>();
			lock (gate)
			{
				foreach (KeyValuePair<string, List<Object>> entry in registry)
				{
					bool inside = folder.Length == 0 || entry.Key.Equals(folder, StringComparison.OrdinalIgnoreCase) || entry.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase);
					if (!inside) continue;
					foreach (Object o in entry.Value)
					{
						if (Alive(o) && systemTypeInstance.IsInstanceOfType(o) && !result.Contains(o)) result.Add(o);
					}
				}
			}
			return result.ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }

		/// <summary>Nothing to free here; the operation is complete at once.</summary>
		public static AsyncOperation UnloadUnusedAssets() { return new ResourceRequest(null); }

		public static void UnloadAsset(Object assetToUnload) { }
	}
}
