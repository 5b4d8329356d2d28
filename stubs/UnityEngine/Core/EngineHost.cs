// Stand-in for the Unity engine (the host side, not Unity API): how the example program and the tests drive the stand-in — register scene contents, load the first scene, step whole frames, reset between tests.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Set by Application.Quit.</summary>
		internal static bool QuitRequested;
		static bool s_QuitSent;

		/// <summary>Seconds of unscaled time that every stepped frame lasts (default 1/60).</summary>
		public static float FrameTime { get; set; } = 1f / 60f;

		/// <summary>Runs as a development build (Debug.isDebugBuild true, the game's debug tools on); false, a release build, unless the host sets it.</summary>
		public static bool DebugBuild { get; set; }

		/// <summary>True once the game called Application.Quit; Step then runs no more frames and the world is torn down.</summary>
		public static bool IsQuitRequested
		{
			get { return QuitRequested; }
		}

		/// <summary>Declares what the scene named <paramref name="name"/> (a name, or an "Assets/.../X.unity" path) holds: the callback creates its objects while the scene is the one being loaded, and they wake up (Awake, OnEnable) after it returns.</summary>
		public static void RegisterScene(string name, Action<Scene> build)
		{
			SceneRegistry.Register(name, build);
		}

		/// <summary>Loads a scene singly right now (the first scene); a scene with nothing registered loads empty.</summary>
		public static Scene LoadScene(string name)
		{
			return SceneRegistry.LoadNow(name, LoadSceneMode.Single);
		}

		/// <summary>Runs whole frames of FrameTime each.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				if (QuitRequested)
				{
					break;
				}
				Engine.RunFrame(FrameTime);
			}
			if (QuitRequested)
			{
				Shutdown();
			}
		}

		/// <summary>Ends the game as Unity does when the player quits: OnApplicationQuit, then every object destroyed (OnDisable, OnDestroy). Step calls it once the game called Application.Quit; a host that stops for another reason calls it itself.</summary>
		public static void Shutdown()
		{
			if (!s_QuitSent)
			{
				s_QuitSent = true;
				Engine.SendApplicationQuit();
				Engine.DestroyAll();
			}
		}

		/// <summary>Makes an object that stands for a prefab asset: it belongs to no scene, gets no messages and is not found by the Find functions; Instantiate it to get live copies.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_Scene = SceneRegistry.PrefabSpace;
			return go;
		}

		/// <summary>Destroys every object and scene, forgets the registered scenes, and resets time and the quit flag.</summary>
		public static void Reset()
		{
			Engine.Reset();
			SceneRegistry.Reset();
			Time.Reset();
			FrameTime = 1f / 60f;
			DebugBuild = false;
			QuitRequested = false;
			s_QuitSent = false;
			PlayerLoopHooks.RaiseEngineReset();
		}
	}
}
