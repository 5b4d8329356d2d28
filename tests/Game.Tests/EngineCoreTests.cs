/*
 * Checks engine pieces through the test host: a singleton keeping its first instance, a pool
 * reusing despawned clones, a JSON round trip of save data and a coroutine held by a zero time
 * scale, each driven by EngineHost.Step.
 */
using System.Collections.Generic;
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
			// Unity's == reports a destroyed object as null though the C# reference remains, so
			// Assert.Null would not fit here.
			Assert.True(second == null);
			Assert.True(GameObject.Find("Second") == null);
		}

		[Fact]
		public void ObjectPoolHandsOutClonesAndTakesThemBack()
		{
			var prefab = EngineHost.CreatePrefab("Bullet");
			new GameObject("Tip").transform.SetParent(prefab.transform);
			ObjectPoolManager.Create(prefab);

			var a = ObjectPoolManager.Spawn(prefab, new Vector3(1, 2, 3), Quaternion.identity, null);
			Assert.Equal("Bullet(Clone)", a.name);
			Assert.NotNull(a.transform.Find("Tip"));
			Assert.Equal(new Vector3(1, 2, 3), a.transform.position);

			// Despawn is expected to deactivate rather than destroy, and the next Spawn of the
			// same prefab to return that very object, active again.
			ObjectPoolManager.Despawn(a);
			Assert.False(a.activeSelf);
			var b = ObjectPoolManager.Spawn(prefab, Vector3.zero, Quaternion.identity, null);
			Assert.Same(a, b);
			Assert.True(b.activeSelf);
			ObjectPoolManager.Destory();
		}

		[Fact]
		public void SavedataRoundTripsThroughJson()
		{
			var data = new CharacterConditionRepositorySavedata
			{
				version = 3,
				characterConditions = new List<CharacterConditionSavedata>
				{
					new CharacterConditionSavedata { satisfaction = 0.5f, lastAteTime = 1234567890123L, arrangementName = "Window" },
				},
			};
			var json = JsonUtility.ToJson(data);
			var back = JsonUtility.FromJson<CharacterConditionRepositorySavedata>(json);
			Assert.Equal(3, back.version);
			Assert.Equal(0.5f, back.characterConditions[0].satisfaction);
			// 1234567890123 exceeds the 32-bit range, so the long must survive the round trip
			// whole.
			Assert.Equal(1234567890123L, back.characterConditions[0].lastAteTime);
			Assert.Equal("Window", back.characterConditions[0].arrangementName);
		}

		[Fact]
		public void FrameAnimRotaterCoroutineWaitsWhileTimeScaleIsZero()
		{
			var rotater = Spawn<FrameAnimRotater>();
			var rect = rotater.GetComponent<UnityEngine.UI.Image>().rectTransform;
			EngineHost.Step();
			float start = rect.localEulerAngles.z;

			// 120 frames at scale zero must leave the angle unchanged.
			Time.timeScale = 0f;
			EngineHost.Step(120);
			Assert.Equal(start, rect.localEulerAngles.z);

			Time.timeScale = 1f;
			EngineHost.Step(40);
			Assert.NotEqual(start, rect.localEulerAngles.z);
		}
	}
}
