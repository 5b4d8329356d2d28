using BRIMELIN;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EngineCoreTests : EngineTest
	{
		[Fact]
		public void SingletonKeepsTheFirstInstanceAndDestroysASecond()
		{
			var first = Spawn<AudioListenerManager>("First");
			var second = Spawn<AudioListenerManager>("Second");
			EngineHost.Step();
			Assert.Same(first, AudioListenerManager.Instance);
			Assert.True(second == null);
			Assert.True(GameObject.Find("Second") == null);
		}
	}
}
