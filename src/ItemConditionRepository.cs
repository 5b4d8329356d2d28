/*
 * Once per game day, after a configured hour, tells the dragon manure spawn condition to spawn and
 * resets the stopwatch; it also owns the scales fragments condition and hands both conditions to
 * callers. Awake builds fresh instances and calls NewGame, which zeroes the manure count and locks
 * every fragment. Saving stores both conditions and the stopwatch's LastTimeSpan as ticks, and
 * loading writes all three back.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
	public class ItemConditionRepository : SingletonMonoBehaviour<ItemConditionRepository>
		, ISavedataSerializer
	{
		[SerializeField]
		private DragonManureSpawnCondition dragonManureSpawnCondition;

		[SerializeField][Range( 0, 23 )]
		private int spawnHours = 6;

		[SerializeField]
		private GameTimeStopwatch spawnStopwatch;

		[SerializeField]
		private ScalesFragmentsCondition scalesFragmentsCondition;

		protected override void Awake()
		{
			base.Awake();

			Initialize();
		}

		private void Update()
		{
			SpawnDragonManure();
		}

		/// <summary>
		/// Replaces any inspector-set instances, so state always starts from NewGame.
		/// </summary>
		private void Initialize()
		{
			dragonManureSpawnCondition = new DragonManureSpawnCondition();
			spawnStopwatch = new GameTimeStopwatch();
			scalesFragmentsCondition = new ScalesFragmentsCondition();

			NewGame();
		}

		public void NewGame()
		{
			dragonManureSpawnCondition.Count = 0;

			spawnStopwatch.Reset();

			scalesFragmentsCondition.LockAllFragment();
		}

		public DragonManureSpawnCondition GetDragonManureSpawnCondition()
		{
			return ( dragonManureSpawnCondition );
		}

		private void SpawnDragonManure()
		{
			// Fires on the first frame past spawnHours; the Reset keeps it from firing again until
			// the stopwatch next passes that hour.
			if ( spawnStopwatch.IsPastOclock( spawnHours, 1 ) )
			{
				dragonManureSpawnCondition.Spawn();

				spawnStopwatch.Reset();
			}
		}

		public ScalesFragmentsCondition GetScalesFragmentsCondition()
		{
			return ( scalesFragmentsCondition );
		}

		public Savedata OnSave()
		{
			ItemConditionRepositorySavedata save = new ItemConditionRepositorySavedata();

			Savedata.Save<DragonManureSpawnConditionSavedata, DragonManureSpawnCondition>( out save.dragonManureSpawnCondition, dragonManureSpawnCondition );
			save.spawnStopwatchTicks = spawnStopwatch.LastTimeSpan.Ticks;
			Savedata.Save<ScalesFragmentsConditionSavedata, ScalesFragmentsCondition>( out save.scalesFragmentsCondition, scalesFragmentsCondition );

			return ( save );
		}

		public void OnLoad( Savedata ld )
		{
			// ld must be an ItemConditionRepositorySavedata; the as cast gives null otherwise.
			var save = ld as ItemConditionRepositorySavedata;

			Savedata.LoadDirect<DragonManureSpawnCondition, DragonManureSpawnConditionSavedata>( dragonManureSpawnCondition, save.dragonManureSpawnCondition );
			// The saved ticks become a TimeSpan again and are passed to Reset, pairing with
			// LastTimeSpan in OnSave.
			spawnStopwatch.Reset( new System.TimeSpan( save.spawnStopwatchTicks ) );
			Savedata.LoadDirect<ScalesFragmentsCondition, ScalesFragmentsConditionSavedata>( scalesFragmentsCondition, save.scalesFragmentsCondition );
		}

		public Type GetSavedataType()
		{
			return ( typeof( ItemConditionRepositorySavedata ) );
		}
	}
}
