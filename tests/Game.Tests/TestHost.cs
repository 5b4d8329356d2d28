using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time, each on a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class EngineTest : IDisposable
	{
		/// <summary>Exceptions the game's messages and coroutines threw (the loop logs them and carries on).</summary>
		protected readonly List<string> Exceptions = new List<string>();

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
	}
}
