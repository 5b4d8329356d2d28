/*
 * Tracks the runtime state of one foodstuff spawn point. It keeps a list of produced foodstuffs
 * waiting to be taken, a stopwatch timing how long the point has been empty, and dragon manure use
 * that feeds into production. SpawnFoodstuffs refills the list through FoodstuffProducer, but only
 * once the list is empty and the respawn hours have passed. NextFoodstuff hands items out and
 * restarts the stopwatch when the last one goes. UseDragonManure raises the manure count and flags
 * the next UpdateDragonManureDays call to add a day.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace BRIMELIN {
	[Serializable]
	public class FoodstuffSpawnCondition : ISavedataSerializer {
		[SerializeField]
		private FoodstuffSpawnPoint spawnPoint;
		[SerializeField]
		private GameTimeStopwatch emptyStopwatch;
		[SerializeField]
		private int dragonManureCount;
		[SerializeField]
		private bool updateDragonManureDays;
		[SerializeField]
		private int dragonManureDays;
		[SerializeField]
		private List<ProducedFoodstuff> spawnFoodstuffs;
		/// <summary>
		/// Neither this field nor the display count below is written by OnSave or read by OnLoad.
		/// </summary>
		private int extendedDays;
		private int dragonManureCountForDisplay;
		[SerializeField]
		private string ownerName = string.Empty;
		public FoodstuffSpawnCondition(FoodstuffSpawnPoint spawnPoint){ this.spawnPoint = spawnPoint; this.emptyStopwatch = new GameTimeStopwatch(); this.spawnFoodstuffs = new List<ProducedFoodstuff>(); }
		public bool IsNeverSpawn { get { return this.spawnPoint.foodstuffs.IsNullOrEmpty(); } }
		public int DragonManureCount { get { return this.dragonManureCount; } }
		public int DragonManureCountForDisplay { get { return this.dragonManureCountForDisplay; } }
		public int FixedSpawnNum { get { return this.spawnPoint.fixedSpawnNum; } }
		public int FixedSpawnHour { get { return this.spawnPoint.fixedSpawnHour; } }
		public string OwnerName { get { return this.ownerName; } set { this.ownerName = value; } }
		/// <summary>
		/// Values above FoodstuffProducer.ManureDaysMax are capped when set.
		/// </summary>
		public int ExtendedDays { get { return this.extendedDays; } set { this.extendedDays = value; this.extendedDays = Mathf.Min(this.extendedDays, FoodstuffProducer.ManureDaysMax); } }
		public FoodstuffSpawnPoint SpawnPoint { get { return this.spawnPoint; } }
		public bool IsEmptyFoodstuffs()
		{
			return this.spawnFoodstuffs.Count == 0;
		}
		public ProducedFoodstuff NextFoodstuff()
		{
			if (!IsEmptyFoodstuffs())
			{
				ProducedFoodstuff ret = this.spawnFoodstuffs.Dequeue();
				// Emptying the list clears the displayed manure count and starts the respawn wait.
				if (this.spawnFoodstuffs.Count == 0)
				{
					this.dragonManureCountForDisplay = 0;

					// A fixed hour from 0 to 23 anchors the stopwatch at the latest such hour in
					// game time. With hour 6, day 3 at 04:00 gives day 2 at 06:00, and day 3 at
					// 10:00 gives day 3 at 06:00. On day 0 the day can't go below zero, so the
					// anchor may lie ahead of the current time.
					if (0 <= this.FixedSpawnHour && this.FixedSpawnHour < 24)
					{
						System.TimeSpan gameTime = GameTimer.Instance.GameTime;
						int spawnElapsedDays = gameTime.Days;
						if (0 <= gameTime.Hours && gameTime.Hours < this.FixedSpawnHour)
						{
							spawnElapsedDays = Mathf.Max(spawnElapsedDays - 1, 0);
						}
						this.emptyStopwatch.Reset(new System.TimeSpan(spawnElapsedDays, FixedSpawnHour, 0, 0));
					}
					else
					{
						this.emptyStopwatch.Reset();
					}

				}
				return ret;
			}
			return null;
		}
		public bool IsMaxDragonManureCount()
		{
			return this.dragonManureCount >= FoodstuffProducer.ManureCountMax;
		}
		public void UseDragonManure()
		{
			this.dragonManureCount++;
			this.updateDragonManureDays = true;
		}
		public void SpawnFoodstuffs(int spawnNumMin, int spawnNumMax)
		{
			if (this.IsNeverSpawn)
			{
				return;
			}
			if (this.spawnFoodstuffs.Count > 0)
			{
				return;
			}
			// A point whose list was emptied refills only after respawnHour game hours have passed
			// on the stopwatch.
			if (this.emptyStopwatch.LastTimeSpan != TimeSpan.Zero)
			{
				if (this.emptyStopwatch.Elapsed().TotalHours < this.spawnPoint.respawnHour)
				{
					return;
				}
			}
			// Random.Range with ints excludes its upper bound, hence the +1: min 2 and max 4 give
			// 2, 3 or 4 items. A positive FixedSpawnNum overrides the range.
			int spawnCount = this.FixedSpawnNum <= 0 ? UnityEngine.Random.Range(spawnNumMin, spawnNumMax + 1) : this.FixedSpawnNum;
			for (int i = 0; i < spawnCount; i++)
			{
				var producedFoodstuff = FoodstuffProducer.Instance.Produce(this.spawnPoint.foodstuffs, this.dragonManureCount, this.dragonManureDays + this.extendedDays);
				this.spawnFoodstuffs.Add(producedFoodstuff);
			}
			// This spawn uses up the manure count, which is zeroed here, but dragonManureDays is
			// kept.
			this.dragonManureCountForDisplay = DragonManureCount;
			this.dragonManureCount = 0;
		}
		public void UpdateDragonManureDays()
		{
			if (this.updateDragonManureDays)
			{
				this.updateDragonManureDays = false;
				// Runs once for each flag set by UseDragonManure, adding one day capped at
				// ManureDaysMax.
				this.dragonManureDays = Mathf.Min(this.dragonManureDays = this.dragonManureDays + 1, FoodstuffProducer.ManureDaysMax);
			}
		}
		public Savedata OnSave(){ var sd = new FoodstuffSpawnConditionSavedata(); Savedata.SaveReference<FoodstuffSpawnPoint>(out sd.spawnPoint, this.spawnPoint); sd.emptyStopwatchTicks = this.emptyStopwatch.LastTimeSpan.Ticks; sd.dragonManureCount = this.dragonManureCount; sd.updateDragonManureDays = this.updateDragonManureDays; sd.dragonManureDays = this.dragonManureDays; Savedata.SaveDataList<ProducedFoodstuffSavedata, ProducedFoodstuff>(out sd.spawnFoodstuffs, this.spawnFoodstuffs); return sd; }
		public void OnLoad(Savedata savedata){ var sd = savedata as FoodstuffSpawnConditionSavedata; Savedata.LoadReference<FoodstuffSpawnPoint>(out this.spawnPoint, sd.spawnPoint); this.emptyStopwatch.Reset(new TimeSpan(sd.emptyStopwatchTicks)); this.dragonManureCount = sd.dragonManureCount; this.updateDragonManureDays = sd.updateDragonManureDays; this.dragonManureDays = sd.dragonManureDays; Savedata.LoadDataList<ProducedFoodstuff, ProducedFoodstuffSavedata>(out this.spawnFoodstuffs, sd.spawnFoodstuffs); }
		public Type GetSavedataType(){ return typeof(FoodstuffSpawnConditionSavedata); }
	}
}
