// Stand-in for the Unity engine (UnityEngine.SceneManagement: SceneManager, Scene, LoadSceneMode): scenes whose content the host registers as a build callback, loaded singly or additively over frames, unloaded with their objects.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	internal sealed class SceneData
	{
		internal int handle;
		internal string name;
		internal string path;
		internal int buildIndex = -1;
		internal bool isLoaded;
	}

	public struct Scene
	{
		readonly int m_Handle;

		internal Scene(int handle)
		{
			m_Handle = handle;
		}

		internal SceneData Data
		{
			get { return SceneRegistry.Get(m_Handle); }
		}

		public int handle
		{
			get { return m_Handle; }
		}

		public string name
		{
			get { SceneData d = Data; return d == null ? null : d.name; }
		}

		public string path
		{
			get { SceneData d = Data; return d == null ? null : d.path; }
		}

		public int buildIndex
		{
			get { SceneData d = Data; return d == null ? -1 : d.buildIndex; }
		}

		public bool isLoaded
		{
			get { SceneData d = Data; return d != null && d.isLoaded; }
		}

		public int rootCount
		{
			get { SceneData d = Data; return d == null ? 0 : Engine.RootsOf(d).Count; }
		}

		public bool IsValid()
		{
			return Data != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			SceneData d = Data;
			return d == null ? new GameObject[0] : Engine.RootsOf(d).ToArray();
		}

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			SceneData d = Data;
			if (d != null)
			{
				rootGameObjects.AddRange(Engine.RootsOf(d));
			}
		}

		public static bool operator ==(Scene lhs, Scene rhs)
		{
			return lhs.m_Handle == rhs.m_Handle;
		}

		public static bool operator !=(Scene lhs, Scene rhs)
		{
			return lhs.m_Handle != rhs.m_Handle;
		}

		public override bool Equals(object other)
		{
			return other is Scene && ((Scene)other).m_Handle == m_Handle;
		}

		public override int GetHashCode()
		{
			return m_Handle;
		}
	}

	public class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static int sceneCount
		{
			get { return SceneRegistry.LoadedScenes().Count; }
		}

		public static Scene GetActiveScene()
		{
			SceneData d = SceneRegistry.Active;
			// With no scene loaded this gives an invalid Scene, because handle 0 is never put in
			// the registry, so IsValid is false. Unity always has an active scene while running,
			// whereas here an Untitled scene is made only when a new GameObject needs one.
			return d == null ? default(Scene) : new Scene(d.handle);
		}

		public static bool SetActiveScene(Scene scene)
		{
			SceneData d = scene.Data;
			if (d == null || !d.isLoaded || d == SceneRegistry.DontDestroyScene)
			{
				return false;
			}
			SceneRegistry.SetActive(d);
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			return new Scene(SceneRegistry.LoadedScenes()[index].handle);
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData d in SceneRegistry.LoadedScenes())
			{
				if (d.name == name || d.path == name)
				{
					return new Scene(d.handle);
				}
			}
			return default(Scene);
		}

		public static Scene GetSceneByPath(string scenePath)
		{
			foreach (SceneData d in SceneRegistry.LoadedScenes())
			{
				if (d.path == scenePath)
				{
					return new Scene(d.handle);
				}
			}
			return default(Scene);
		}

		/// <summary>Loads at the start of the next frame.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			SceneRegistry.Enqueue(new AsyncOperation(), sceneName, mode, true);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation op = new AsyncOperation();
			SceneRegistry.Enqueue(op, sceneName, mode, true);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			SceneRegistry.Enqueue(op, sceneName, LoadSceneMode.Additive, false);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			return UnloadSceneAsync(scene.path);
		}

		internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
		{
			if (sceneLoaded != null)
			{
				sceneLoaded(scene, mode);
			}
		}

		internal static void RaiseUnloaded(Scene scene)
		{
			if (sceneUnloaded != null)
			{
				sceneUnloaded(scene);
			}
		}

		internal static void RaiseActiveChanged(Scene previous, Scene next)
		{
			if (activeSceneChanged != null)
			{
				activeSceneChanged(previous, next);
			}
		}

		internal static void ClearEvents()
		{
			sceneLoaded = null;
			sceneUnloaded = null;
			activeSceneChanged = null;
		}
	}

	/// <summary>The scenes known to the stand-in: registered content, loaded scenes, the active one, and the pending load/unload operations.</summary>
	internal static class SceneRegistry
	{
		sealed class Registration
		{
			internal string name;
			internal string path;
			internal int buildIndex;
			internal Action<Scene> build;
		}

		sealed class Operation
		{
			internal AsyncOperation op;
			internal string scene;
			internal LoadSceneMode mode;
			internal bool load;
		}

		static readonly object s_Sync = new object();
		static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<Registration> s_Registered = new List<Registration>();
		static readonly List<Operation> s_Operations = new List<Operation>();
		static int s_NextHandle;
		static SceneData s_Active;
		static SceneData s_Building;
		static SceneData s_DontDestroy;
		static SceneData s_PrefabSpace;

		internal static SceneData Get(int handle)
		{
			lock (s_Sync)
			{
				SceneData d;
				return s_Scenes.TryGetValue(handle, out d) ? d : null;
			}
		}

		static SceneData Create(string name, string path, int buildIndex)
		{
			lock (s_Sync)
			{
				SceneData d = new SceneData { handle = ++s_NextHandle, name = name, path = path, buildIndex = buildIndex };
				s_Scenes[d.handle] = d;
				return d;
			}
		}

		internal static List<SceneData> LoadedScenes()
		{
			lock (s_Sync)
			{
				return new List<SceneData>(s_Loaded);
			}
		}

		internal static SceneData Active
		{
			get { return s_Active; }
		}

		internal static SceneData DontDestroyScene
		{
			get
			{
				lock (s_Sync)
				{
					if (s_DontDestroy == null)
					{
						s_DontDestroy = Create("DontDestroyOnLoad", "", -1);
						s_DontDestroy.isLoaded = true;
					}
					return s_DontDestroy;
				}
			}
		}

		/// <summary>Holds prefab objects: never loaded, so they get no messages and are not found.</summary>
		internal static SceneData PrefabSpace
		{
			get
			{
				lock (s_Sync)
				{
					if (s_PrefabSpace == null)
					{
						s_PrefabSpace = new SceneData { handle = 0, name = "", path = "" };
					}
					return s_PrefabSpace;
				}
			}
		}

		/// <summary>The scene a new GameObject goes into: the one being built, else the active one (an empty scene is made if none is loaded).</summary>
		internal static SceneData SceneForNewObject()
		{
			if (s_Building != null)
			{
				return s_Building;
			}
			if (s_Active == null)
			{
				SceneData d = Create("Untitled", "", -1);
				d.isLoaded = true;
				lock (s_Sync)
				{
					s_Loaded.Add(d);
				}
				s_Active = d;
			}
			return s_Active;
		}

		internal static void SetActive(SceneData d)
		{
			SceneData previous = s_Active;
			if (previous == d)
			{
				return;
			}
			s_Active = d;
			SceneManager.RaiseActiveChanged(previous == null ? default(Scene) : new Scene(previous.handle), new Scene(d.handle));
		}

		internal static void Register(string nameOrPath, Action<Scene> build)
		{
			string name = Path.GetFileNameWithoutExtension(nameOrPath);
			string path = nameOrPath.IndexOf('/') >= 0 ? nameOrPath : "Assets/Scenes/" + nameOrPath + ".unity";
			lock (s_Sync)
			{
				s_Registered.RemoveAll(r => r.name == name);
				s_Registered.Add(new Registration { name = name, path = path, buildIndex = s_Registered.Count, build = build });
			}
		}

		static Registration Find(string nameOrPath)
		{
			lock (s_Sync)
			{
				foreach (Registration r in s_Registered)
				{
					if (r.name == nameOrPath || r.path == nameOrPath)
					{
						return r;
					}
				}
			}
			return null;
		}

		internal static void Enqueue(AsyncOperation op, string scene, LoadSceneMode mode, bool load)
		{
			lock (s_Sync)
			{
				s_Operations.Add(new Operation { op = op, scene = scene, mode = mode, load = load });
			}
		}

		/// <summary>Runs the pending loads and unloads in request order (called at the start of a frame). A load waits while its allowSceneActivation is false.</summary>
		internal static void ProcessOperations()
		{
			while (true)
			{
				Operation next = null;
				lock (s_Sync)
				{
					if (s_Operations.Count > 0)
					{
						next = s_Operations[0];
						if (next.load && !next.op.allowSceneActivation)
						{
							next.op.m_Progress = 0.9f;
							return;
						}
						s_Operations.RemoveAt(0);
					}
				}
				if (next == null)
				{
					return;
				}
				if (next.load)
				{
					LoadNow(next.scene, next.mode);
				}
				else
				{
					UnloadNow(next.scene);
				}
				next.op.Finish();
			}
		}

		internal static Scene LoadNow(string nameOrPath, LoadSceneMode mode)
		{
			Registration r = Find(nameOrPath);
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData loaded in LoadedScenes())
				{
					Unload(loaded, false);
				}
				s_Active = null;
			}
			// A name that was never registered still loads here, as an empty scene with build
			// index -1 and an empty path unless the name contains a slash, and in Single mode the
			// unloads above have already run. Unity instead logs an error that the scene is not in
			// the build settings and loads nothing.
			string name = r != null ? r.name : Path.GetFileNameWithoutExtension(nameOrPath);
			string path = r != null ? r.path : (nameOrPath.IndexOf('/') >= 0 ? nameOrPath : "");
			SceneData d = Create(name, path, r != null ? r.buildIndex : -1);
			lock (s_Sync)
			{
				s_Loaded.Add(d);
			}
			Scene scene = new Scene(d.handle);
			if (r != null && r.build != null)
			{
				SceneData previous = s_Building;
				s_Building = d;
				try
				{
					r.build(scene);
				}
				finally
				{
					s_Building = previous;
				}
			}
			d.isLoaded = true;
			if (s_Active == null)
			{
				SetActive(d);
			}
			Engine.RefreshScene(d);
			SceneManager.RaiseLoaded(scene, mode);
			return scene;
		}

		static void UnloadNow(string nameOrPath)
		{
			// Unloading the last loaded scene is allowed here and leaves no active scene, so the
			// next new GameObject creates an Untitled one. Unity refuses to unload the last loaded
			// scene and logs an error.
			foreach (SceneData d in LoadedScenes())
			{
				if (d.name == nameOrPath || d.path == nameOrPath)
				{
					Unload(d, true);
					return;
				}
			}
			Debug.LogError("Scene to unload is invalid: " + nameOrPath);
		}

		static void Unload(SceneData d, bool pickNewActive)
		{
			foreach (GameObject root in Engine.RootsOf(d))
			{
				Engine.DestroyNow(root);
			}
			d.isLoaded = false;
			lock (s_Sync)
			{
				s_Loaded.Remove(d);
			}
			if (s_Active == d)
			{
				s_Active = null;
				if (pickNewActive)
				{
					List<SceneData> rest = LoadedScenes();
					if (rest.Count > 0)
					{
						SetActive(rest[0]);
					}
				}
			}
			SceneManager.RaiseUnloaded(new Scene(d.handle));
		}

		internal static void Reset()
		{
			lock (s_Sync)
			{
				s_Scenes.Clear();
				s_Loaded.Clear();
				s_Registered.Clear();
				s_Operations.Clear();
				s_Active = null;
				s_Building = null;
				s_DontDestroy = null;
				s_PrefabSpace = null;
			}
			SceneManager.ClearEvents();
		}
	}
}
