/*
 * Runs GameTimer through the engine host in two tests. One sets the clock just before midnight and
 * reads the result both from the timer and through a behaviour-tree GetGameTime task. The other
 * pauses and resumes through PauseManager and compares game time with play time. Each test spawns
 * SceneSequencer before GameTimer and steps one frame before it touches the timer.
 */
using System;
using BehaviorDesigner.Runtime;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameTimeTests : EngineTest
	{
		// GameTimer.Update reads SceneSequencer every frame: the Common scene holds both.
		static GameTimer SpawnTimer()
		{
			Spawn<SceneSequencer>();
			return Spawn<GameTimer>();
		}

		[Fact]
		public void GameTimerCarriesGameTimePastMidnightIntoTheNextDay()
		{
			GameTimer timer = SpawnTimer();
			EngineHost.Step();
			// From 23:59:50, one 1-second frame adds 30 game seconds, giving day 1 at 00:00:20;
			// the day counter must roll over and Timeline start again just above 0.
			timer.ResetGameTime(0, 23, 59, 50);

			// 1 real second is 30 game seconds (120 real seconds a game hour)
			EngineHost.FrameTime = 1f;
			var now = new SharedGameTime();
			BehaviorTree tree = Spawn<BehaviorTree>("Npc");
			tree.RootTask = new GetGameTime() { targetVariable = now };
			EngineHost.Step();

			Assert.Equal(1, now.Value.Days);
			Assert.Equal(0, now.Value.Hours);
			Assert.Equal(new TimeSpan(1, 0, 0, 20), timer.GameTime);
			Assert.InRange(timer.Timeline, 0f, 0.01f);
		}

		[Fact]
		public void PauseManagerPausesAndResumesTheRegisteredGameTimer()
		{
			PauseManager pause = Spawn<PauseManager>();
			GameTimer timer = SpawnTimer();
			EngineHost.Step();
			TimeSpan gameTime = timer.GameTime;
			TimeSpan playTime = timer.PlayTime;

			pause.Pause();
			Assert.True(PauseManager.IsPaused);
			Assert.Equal(0f, Time.timeScale);
			EngineHost.Step(60);
			// game time stands still, play time goes on in real time
			Assert.Equal(gameTime, timer.GameTime);
			Assert.True(timer.PlayTime - playTime >= TimeSpan.FromSeconds(0.99));

			pause.Resume();
			Assert.False(PauseManager.IsPaused);
			Assert.Equal(1f, Time.timeScale);
			EngineHost.Step();
			Assert.True(timer.GameTime > gameTime);
		}
	}
}
