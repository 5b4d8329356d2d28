using System;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time, each on a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class EngineTest : IDisposable
	{
		protected EngineTest()
		{
			EngineHost.Reset();
			EngineHost.LoadScene("Test");
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}

		protected static T Spawn<T>(string name = null) where T : Component
		{
			return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
		}
	}
}
