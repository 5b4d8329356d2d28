using System;
using System.Collections.Generic;
using System.Reflection;
using BRIMELIN;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class AnimalsTimeTests : EngineTest
	{
		// ---- the objects a scene or an asset would hold, built in code ----

		/// <summary>Sets a serialized field as the scene/asset data would.</summary>
		static void Set(object target, string field, object value)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>A component whose serialized fields are filled before it wakes up, as when a scene loads.</summary>
		static T Build<T>(Action<T> data, GameObject go = null) where T : Component
		{
			go = go ?? new GameObject(typeof(T).Name);
			bool active = go.activeSelf;
			go.SetActive(false);
			var c = go.AddComponent<T>();
			data?.Invoke(c);
			go.SetActive(active || go.transform.parent == null);
			return c;
		}

		static GameTimer Clock()
		{
			Spawn<SceneSequencer>();
			return Spawn<GameTimer>();
		}

		static TimeSpan At(int days, int hours, int minutes = 0)
		{
			return new TimeSpan(days, hours, minutes, 0);
		}

		/// <summary>The main quest (one task at each given progress) and its condition at the given progress.</summary>
		static QuestCondition MainQuest(int progress, params int[] tasks)
		{
			var quest = ScriptableObject.CreateInstance<Quest>();
			foreach (int p in tasks.Length > 0 ? tasks : new[] { 100000 })
			{
				var task = ScriptableObject.CreateInstance<QuestTask>();
				task.progress = p;
				quest.list.Add(task);
			}
			Build<QuestRepository>(c => Set(c, "quests", new List<Quest> { quest }));
			var repo = Build<QuestConditionRepository>(c => Set(c, "questMain", quest));
			repo.QuestMainCondition.progress = progress;
			return repo.QuestMainCondition;
		}

		/// <summary>Makes each frame last one second and the game clock run 100 times faster: 50 game minutes a frame.</summary>
		static void FastClock(GameTimer timer)
		{
			EngineHost.FrameTime = 1f;
			timer.LocalTimeScale = 100f;
		}

		/// <summary>Runs the frames and records every weather change with the game time it happened at.</summary>
		static List<(TimeSpan at, WeatherType from, WeatherType to)> WeatherChanges(GameTimer timer, Weather weather, int frames)
		{
			var changes = new List<(TimeSpan, WeatherType, WeatherType)>();
			var last = weather.CurrentWeather;
			for (int i = 0; i < frames; i++)
			{
				EngineHost.Step();
				if (weather.CurrentWeather != last)
				{
					changes.Add((timer.GameTime, last, weather.CurrentWeather));
					last = weather.CurrentWeather;
				}
			}
			return changes;
		}

		// ---- T1 the game clock ----

		[Fact]
		public void GameClockRunsAndTurnsTheHudClock()
		{
			var timer = Clock();
			var parent = new GameObject("Hud").AddComponent<RectTransform>();
			var image = new GameObject("Clock").AddComponent<Image>();
			var hud = Build<TimeUIController>(c => { Set(c, "timeImg", image); Set(c, "uiParent", parent); });

			EngineHost.Step(60);

			// one real second is 30 game seconds (120 real seconds per game hour); the day starts at 09:00
			Assert.Equal(At(0, 9).TotalSeconds + 30, timer.GameTime.TotalSeconds, 0);
			// 09:00 is 3/8 of the day: the hand turns back 135 degrees
			Assert.Equal(225f, image.rectTransform.eulerAngles.z, 0);
		}

		[Fact]
		public void PauseStopsTheGameClockButNotThePlayTime()
		{
			var timer = Clock();
			var pause = Spawn<PauseManager>();
			EngineHost.Step();
			var game = timer.GameTime;

			pause.Pause();
			EngineHost.Step(60);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(game, timer.GameTime);
			Assert.Equal(1.0, timer.PlayTime.TotalSeconds, 1);

			pause.Resume();
			EngineHost.Step(60);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(30, (timer.GameTime - game).TotalSeconds, 0);
		}
			// ---- T2 weather ----

		[Fact]
		public void WeatherChangesByItsTableNeverStraightBetweenSunAndRain()
		{
			UnityEngine.Random.InitState(15);
			var timer = Clock();
			var weather = Spawn<Weather>();
			FastClock(timer);

			var changes = WeatherChanges(timer, weather, 30 * 24 * 60 / 50);

			Assert.True(changes.Count > 10);
			var previous = TimeSpan.Zero;
			foreach (var c in changes)
			{
				Assert.False(Weather.HasWeatherFlag(c.from, WeatherFlags.Sunny) && Weather.HasWeatherFlag(c.to, WeatherFlags.Rainy));
				Assert.False(Weather.HasWeatherFlag(c.from, WeatherFlags.Rainy) && Weather.HasWeatherFlag(c.to, WeatherFlags.Sunny));
				Assert.True((c.at - previous).TotalMinutes >= 300);
				previous = c.at;
			}
			Assert.Equal(changes[changes.Count - 1].from, weather.PreviousWeather);
		}

		[Fact]
		public void WeatherTableDrawFollowsTheRowShares()
		{
			UnityEngine.Random.InitState(3);
			var row = new WeatherTransition(WeatherType.Sunny,
				new WeatherTransition.Data(WeatherType.Cloudy, 15),
				new WeatherTransition.Data(WeatherType.SunnyStrongWind, 25),
				new WeatherTransition.Data(WeatherType.Sunny, 60));
			var counts = new Dictionary<WeatherType, int>();
			for (int i = 0; i < 20000; i++)
			{
				var next = row.Next();
				counts[next] = (counts.TryGetValue(next, out int n) ? n : 0) + 1;
			}
			Assert.Equal(3, counts.Count);
			Assert.InRange(counts[WeatherType.Cloudy] / 200f, 14f, 16f);
			Assert.InRange(counts[WeatherType.SunnyStrongWind] / 200f, 24f, 26f);
			Assert.InRange(counts[WeatherType.Sunny] / 200f, 59f, 61f);
		}

		[Fact]
		public void WeatherStaysFixedDuringThePrologueAndChangesAfterIt()
		{
			UnityEngine.Random.InitState(15);
			var quest = MainQuest(10000, 10000, 11000, 20000);
			var timer = Clock();
			var weather = Spawn<Weather>();
			Spawn<QuestFixedWeatherUpdater>();
			FastClock(timer);

			Assert.Empty(WeatherChanges(timer, weather, 10 * 24 * 60 / 50));
			Assert.True(weather.IsFixedWeather);

			quest.progress = 11000;
			Assert.NotEmpty(WeatherChanges(timer, weather, 10 * 24 * 60 / 50));
			Assert.False(weather.IsFixedWeather);
		}
	}
}
