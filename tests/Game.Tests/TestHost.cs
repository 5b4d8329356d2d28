using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time, each on a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class EngineTest : IDisposable
	{
		static string tempRoot;

		/// <summary>Exceptions the game's messages and coroutines threw (the loop logs them and carries on).</summary>
		protected readonly List<string> Exceptions = new List<string>();

		// The engine stand-in reads its folders once, on first use: point them at a temp folder before any test runs.
		[ModuleInitializer]
		internal static void UseTempDataFolders()
		{
			if (Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") != null)
			{
				return;
			}
			tempRoot = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(tempRoot, "Data"));
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(tempRoot, "persistent"));
			AppDomain.CurrentDomain.ProcessExit += (s, e) =>
			{
				try { Directory.Delete(tempRoot, true); } catch (IOException) { }
			};
		}

		protected EngineTest()
		{
			EngineHost.Reset();
			Application.logMessageReceived += this.OnLog;
			EngineHost.LoadScene("Test");
		}

		public void Dispose()
		{
			Application.logMessageReceived -= this.OnLog;
			EngineHost.Reset();
			Assert.Empty(this.Exceptions);
		}

		void OnLog(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Exception)
			{
				this.Exceptions.Add(condition + "\n" + stackTrace);
			}
		}

		protected static T Spawn<T>(string name = null) where T : Component
		{
			return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
		}

		/// <summary>Sets a serialized field as the scene or asset data would (private fields of base classes too).</summary>
		protected static void Set(object target, string field, object value)
		{
			Example.TitleScenes.Set(target, field, value);
		}
	}
}
