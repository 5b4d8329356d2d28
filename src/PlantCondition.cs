/*
 * Tracks the growth of one plant. A stopwatch measures game time since production started, and
 * hours granted through ReduceProduceTime shorten the wait. Once elapsed plus reduced time reaches
 * produceHour, UpdatePlant fills a list of harvested foodstuffs by rank. ResetProducedFoodstuffs
 * clears the harvest and restarts growth. Only the plant type, the stopwatch time and the
 * reduction hours are saved; produceHour and the harvest list are not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace BRIMELIN {
	[Serializable]
	public class PlantCondition : ISavedataSerializer {
		[SerializeField]
		private PlantType plantType;
		[SerializeField]
		private GameTimeStopwatch produceStopwatch;
		[SerializeField]
		private int produceHour;
		[SerializeField]
		private int reduceProduceHour;
		private List<ItemDataFoodstuff> producedFoodstuffs = new List<ItemDataFoodstuff>();
		public PlantCondition(PlantType plantType){ this.plantType = plantType; this.produceStopwatch = new GameTimeStopwatch(); }
		public PlantType Type { get { return this.plantType; } }
		public int ProduceHour { get { return this.produceHour; } set { this.produceHour = value; } }
		public List<ItemDataFoodstuff> ProducedFoodstuffs { get { return this.producedFoodstuffs; } }
		public void ResetProducedFoodstuffs()
		{
			this.producedFoodstuffs.Clear();
			this.produceStopwatch.Reset();
			this.reduceProduceHour = 0;
		}
		public bool AvailableReduceProduceTime()
		{
			// A stopwatch that reads zero has not started, so there is no growth to shorten.
			if (this.produceStopwatch.LastTimeSpan == TimeSpan.Zero)
			{
				return false;
			}
			return this.ProduceElapsedMinutes() < this.ProduceTotalMinutes();
		}
		public void ReduceProduceTime(int hour = 24)
		{
			// Reductions accumulate up to produceHour: with produceHour 72, three default calls
			// give 24, 48, then 72.
			reduceProduceHour += hour;
			if (reduceProduceHour > this.produceHour)
			{
				reduceProduceHour = this.produceHour;
			}
		}
		public float ProduceElapsedMinutes()
		{
			if (this.produceStopwatch.LastTimeSpan == TimeSpan.Zero)
			{
				return 0;
			}
			//! 生産時間の短縮を考慮する
			float ret = (float)this.produceStopwatch.Elapsed().TotalMinutes;
			// Reduced hours count as already elapsed: 10 hours on the stopwatch plus 24 reduced
			// hours gives 2040 minutes.
			float reduceProduceMinutes = (reduceProduceHour * 60.0f);
			ret += reduceProduceMinutes;
			return ret;
		}
		public float ProduceTotalMinutes()
		{
			return this.produceHour * 60.0f;
		}
		public void SetHarvestable()
		{
			// Starts the stopwatch only if it hasn't been started, leaving a running one
			// untouched.
			if (this.produceStopwatch.LastTimeSpan == TimeSpan.Zero)
			{
				this.produceStopwatch.Reset();
			}
		}
		public void UpdatePlant(PlantProduction plantProduction)
		{
			// A harvest still waiting to be collected blocks new production.
			if (this.producedFoodstuffs.Count > 0)
			{
				return;
			}
			float currentMinutes = this.ProduceElapsedMinutes();
			float totalMinutes = this.ProduceTotalMinutes();
			// With produceHour 0 this check passes even before the stopwatch starts, since 0 is
			// not below 0.
			if (currentMinutes < totalMinutes)
			{
				return;
			}
			FoodstuffConditionRepository foodstuffConditionRepository = SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance;
			List<ProducedFoodstuff> harvestableFoodstuffs = foodstuffConditionRepository.GetHarvestableFoodstuffs(this.plantType);
			int[] counts = plantProduction.counts;
			// counts[i] is the number of picks for rank i + 1. Each pick draws with replacement
			// among harvestable foodstuffs of that rank, and ranks with no candidates are skipped.
			for (int i = 0; i < counts.Length; i++)
			{
				int rank = i + 1;
				IEnumerable<ProducedFoodstuff> query =
					from element in harvestableFoodstuffs
					where element.Rank == rank
					select element;
				ProducedFoodstuff[] foodstuffs = query.ToArray<ProducedFoodstuff>();
				if (!foodstuffs.IsNullOrEmpty<ProducedFoodstuff>())
				{
					for (int j = 0; j < counts[i]; j++)
					{
						int index = UnityEngine.Random.Range(0, foodstuffs.Length);
						this.AddProducedFoodstuff(foodstuffs[index]);
					}
				}
			}
		}
		private void AddProducedFoodstuff(ProducedFoodstuff producedFoodstuff)
		{
			ItemDataFoodstuff itemdata = new ItemDataFoodstuff(producedFoodstuff, 1);
			// IndexOf relies on ItemDataFoodstuff's equality. A match gets its count raised by one
			// instead of a new entry being added.
			int index = this.producedFoodstuffs.IndexOf(itemdata);
			if (index != -1)
			{
				this.producedFoodstuffs[index].Count += itemdata.Count;
			}
			else
			{
				this.producedFoodstuffs.Add(itemdata);
			}
		}
		public Savedata OnSave(){ var sd = new PlantConditionSavedata(); sd.plantType = (int)plantType; sd.produceStopwatchTicks = this.produceStopwatch.LastTimeSpan.Ticks; sd.reduceProduceHour = this.reduceProduceHour; return sd; }
		public void OnLoad(Savedata savedata){ var sd = savedata as PlantConditionSavedata; this.plantType = (PlantType)sd.plantType; this.produceStopwatch.Reset(new TimeSpan(sd.produceStopwatchTicks)); this.reduceProduceHour = sd.reduceProduceHour; }
		public Type GetSavedataType(){ return typeof(PlantConditionSavedata); }
	}
}
