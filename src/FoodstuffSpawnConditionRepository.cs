/*
 * Keeps one spawn condition per foodstuff spawn point, two plant conditions and a stopwatch, and
 * advances them from Start and then every Update frame. Each pass advances manure day counters
 * once the daily hour has passed, asks every spawn condition to spawn between the configured
 * minimum and maximum, and feeds plants the production stage unlocked by main quest progress.
 * Spawn conditions are held both in a list, used for iteration and saving, and in a dictionary
 * keyed by spawn key, used for lookup, and every add or remove changes both. Awake runs Initialize
 * so that Start and OnLoad find these collections built.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
	public class FoodstuffSpawnConditionRepository : SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>
		, ISavedataSerializer
	{
		[SerializeField] private FoodstuffSpawnPointList foodstuffSpawnPointList;

		[SerializeField] private List<FoodstuffSpawnCondition> foodstuffSpawnConditions;
		/// <summary>
		/// Mirrors foodstuffSpawnConditions, so each condition here must also be in the list and
		/// the two must be changed together.
		/// </summary>
		private Dictionary<FoodstuffSpawnKey, FoodstuffSpawnCondition> foodstuffSpawnConditionDictionary;

		/// <summary>
		/// Game hour at which manure day counters advance; the stopwatch check fires once past this
		/// hour and is then reset.
		/// </summary>
		[SerializeField][Range( 0, 23 )] private int manureDaysUpdateHours;
		[SerializeField] private GameTimeStopwatch manureDaysUpdateStopwatch;

		[SerializeField]
		private int foodstuffSpawnNumMin = 1;

		[SerializeField]
		private int foodstuffSpawnNumMax = 5;

		[SerializeField]
		private PlantProductionList plantProductionList;

		[SerializeField]
		private PlantCondition[] plantConditions;
		
		/// <summary>
		/// Copied into each plant condition's ProduceHour only when NewGame builds the plant
		/// conditions.
		/// </summary>
		[SerializeField]
		private int plantProduceHour = 96;

		protected override void Awake()
		{
			base.Awake();

			Initialize();
		}

		private void Start()
		{
			UpdateDragonManureDays();

			SpawnFoodstuffs();
			UpdatePlants();
		}

		private void Update()
		{
			UpdateDragonManureDays();

			SpawnFoodstuffs();
			UpdatePlants();
		}

		public void Initialize()
		{
			// Replaces any inspector-set list and stopwatch with fresh instances, so state always
			// starts from NewGame.
			foodstuffSpawnConditions = new List<FoodstuffSpawnCondition>();
			foodstuffSpawnConditionDictionary = new Dictionary<FoodstuffSpawnKey, FoodstuffSpawnCondition>();

			manureDaysUpdateStopwatch = new GameTimeStopwatch();

			NewGame();
		}

		public void NewGame()
		{
			foodstuffSpawnConditions.Clear();
			foodstuffSpawnConditionDictionary.Clear();
			manureDaysUpdateStopwatch.Reset();

			if ( foodstuffSpawnPointList != null )
			{
				for ( int i = 0; i < foodstuffSpawnPointList.list.Count; i++ )
				{
					FoodstuffSpawnPoint foodstuffSpawnPoint = foodstuffSpawnPointList.list[i];

					// Default entries use an empty Id; OnLoad rebuilds the same key to reach them
					// again.
					FoodstuffSpawnKey foodstuffSpawnKey = new FoodstuffSpawnKey( foodstuffSpawnPoint, string.Empty );

					FoodstuffSpawnCondition foodstuffSpawnCondition = new FoodstuffSpawnCondition( foodstuffSpawnPoint );
					foodstuffSpawnConditions.Add( foodstuffSpawnCondition );

					foodstuffSpawnConditionDictionary.Add( foodstuffSpawnKey, foodstuffSpawnCondition );
				}
			}

			// The array index equals the PlantType value, which Find(PlantType) relies on; two
			// entries cover PlantType values 0 and 1.
			plantConditions = new PlantCondition[2];

			for ( int i = 0; i < plantConditions.Length; i++ )
			{
				plantConditions[i] = new PlantCondition( (PlantType)i );
				plantConditions[i].ProduceHour = plantProduceHour;
			}
		}

		public FoodstuffSpawnCondition Find( FoodstuffSpawnKey spawnKey )
		{
			// Entries with a non-empty Id are created on first lookup; empty-Id keys come only
			// from NewGame, so an empty-Id key for a point not in the spawn point list is not
			// present and the dictionary indexer throws KeyNotFoundException.
			if ( ( !string.IsNullOrEmpty( spawnKey.Id ) ) &&
				( !foodstuffSpawnConditionDictionary.ContainsKey( spawnKey ) ) )
			{
				FoodstuffSpawnCondition save = new FoodstuffSpawnCondition( spawnKey.SpawnPoint );
				foodstuffSpawnConditions.Add( save );

				foodstuffSpawnConditionDictionary.Add( spawnKey, save );
			}

			return ( foodstuffSpawnConditionDictionary[spawnKey] );
		}

		public void Remove( FoodstuffSpawnKey spawnKey )
		{
			// Only non-empty Id entries can be removed; the per-point defaults from NewGame stay
			// until the next NewGame.
			if ( ( !string.IsNullOrEmpty( spawnKey.Id ) ) &&
				( foodstuffSpawnConditionDictionary.ContainsKey( spawnKey ) ) )
			{
				FoodstuffSpawnCondition save = foodstuffSpawnConditionDictionary[spawnKey];

				foodstuffSpawnConditions.Remove( save );
				foodstuffSpawnConditionDictionary.Remove( spawnKey );
			}
		}

		public PlantCondition Find( PlantType type )
		{
			return ( plantConditions[(int)type] );
		}

		public void CheckHarvestable( PlantType type )
		{
			// Marks only the first plant condition whose Type matches; an unmatched type does
			// nothing.
			for ( int i = 0; i < plantConditions.Length; i++ )
			{
				if ( plantConditions[i].Type == type )
				{
					plantConditions[i].SetHarvestable();
					break;
				}
			}
		}
		
		/// <summary> 食材の湧き ( 条件判定は中で行っている ) </summary>
		private void SpawnFoodstuffs()
		{
			for ( int i = 0; i < foodstuffSpawnConditions.Count; i++ )
			{
				FoodstuffSpawnCondition foodstuffSpawnCondition = foodstuffSpawnConditions[i];

				foodstuffSpawnCondition.SpawnFoodstuffs( foodstuffSpawnNumMin, foodstuffSpawnNumMax );
			}
		}

		private void UpdateDragonManureDays()
		{
			if ( manureDaysUpdateStopwatch.IsPastOclock( manureDaysUpdateHours, 1 ) )
			{
				for ( int i = 0; i < foodstuffSpawnConditions.Count; i++ )
				{
					FoodstuffSpawnCondition foodstuffSpawnCondition = foodstuffSpawnConditions[i];

					foodstuffSpawnCondition.UpdateDragonManureDays();
				}

				manureDaysUpdateStopwatch.Reset();
			}
		}

		/// <summary> 植物の更新 </summary>
		private void UpdatePlants()
		{
			// Plants do not advance while an event scene plays; without a SceneSequencer they
			// always update.
			if ( ( !SingletonMonoBehaviour<SceneSequencer>.IsNullInstance ) &&
				( SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene ) )
			{
				return;
			}

			// クエストの進行度
			int plantProductionIndex = 0;

			// plantProductionList needs at least one entry, since index 0 is read even without a
			// quest repository.
			if ( !SingletonMonoBehaviour<QuestConditionRepository>.IsNullInstance )
			{
				QuestConditionRepository questRepository = SingletonMonoBehaviour<QuestConditionRepository>.Instance;
				int mainProgress = questRepository.QuestMainProgress;

				// すでにクエスト進行度がある植物生産タスクの進行度以上の場合は解放
				for ( int i = 0; i < plantProductionList.list.Count; i++ )
				{
					QuestTask task = plantProductionList.list[i].task;

					// Keeps the highest index whose task progress is at or below main progress:
					// with task progress 0, 10, 20 and main progress 15, index 1 is chosen; with
					// no match index 0 stays.
					if ( task.progress <= mainProgress )
					{
						plantProductionIndex = i;
					}
				}
			}

			// 該当クエスト進行度部分の公開
			PlantProduction unlock = plantProductionList.list[plantProductionIndex];

			foreach ( var plantCondition in plantConditions )
			{
				plantCondition.UpdatePlant( unlock );
			}
		}

		public Savedata OnSave()
		{
			FoodstuffSpawnConditionRepositorySavedata save = new FoodstuffSpawnConditionRepositorySavedata();

			// Saves spawn conditions in list order, including those added through Find with a
			// non-empty Id.
			Savedata.SaveDataList<FoodstuffSpawnConditionSavedata, FoodstuffSpawnCondition>( out save.foodstuffSpawnConditions, foodstuffSpawnConditions );

			Savedata.SaveArray<PlantConditionSavedata, PlantCondition>( out save.plantConditions, plantConditions );

			return ( save );
		}

		public void OnLoad( Savedata ld )
		{
			// ld must be a FoodstuffSpawnConditionRepositorySavedata; the as cast gives null for
			// anything else.
			FoodstuffSpawnConditionRepositorySavedata save = ld as FoodstuffSpawnConditionRepositorySavedata;

			// A point's NewGame default is saved ahead of the conditions that Find added for it with
			// a non-empty Id; those keep no Id in the save, so only the first entry of a point that
			// has a default is loaded, into that default.
			HashSet<FoodstuffSpawnPoint> loadedSpawnPoints = new HashSet<FoodstuffSpawnPoint>();

			for ( int i = 0; i < save.foodstuffSpawnConditions.Count; i++ )
			{
				FoodstuffSpawnConditionSavedata foodstuffSpawnConditionSave = save.foodstuffSpawnConditions[i];

				FoodstuffSpawnPoint spawnPoint = null;
				Savedata.LoadReference<FoodstuffSpawnPoint>( out spawnPoint, foodstuffSpawnConditionSave.spawnPoint );

				// MEMO: ダンジョンが削除された場合は飛ばす
				if ( spawnPoint == null )
				{
					continue;
				}

				// Rebuilds the empty-Id key so Find returns the condition NewGame made for this
				// spawn point, and the saved values are written straight into that object.
				FoodstuffSpawnKey key = new FoodstuffSpawnKey( spawnPoint, string.Empty );

				if ( ( !foodstuffSpawnConditionDictionary.ContainsKey( key ) ) ||
					( !loadedSpawnPoints.Add( spawnPoint ) ) )
				{
					continue;
				}

				FoodstuffSpawnCondition foodstuffSpawnCondition = Find( key );

				Savedata.LoadDirect<FoodstuffSpawnCondition, FoodstuffSpawnConditionSavedata>( foodstuffSpawnCondition, foodstuffSpawnConditionSave );
			}

			// MEMO: マージ移行用
			if ( save.plantConditions.IsNullOrEmpty() )
			{
				// Saves without plant conditions keep the defaults built by NewGame.
				Debug.LogFormat( "FoodstuffSpawnConditionRepository.OnLoad: 'plantConditions' not exist." );
			}
			else
			{
				for ( int i = 0; i < save.plantConditions.Length; i++ )
				{
					PlantConditionSavedata plantConditionSavedata = save.plantConditions[i];

					// The saved plantType is cast back and used as an index into plantConditions.
					PlantCondition plantCondition = Find( (PlantType)plantConditionSavedata.plantType );

					if ( plantCondition == null )
					{
						continue;
					}

					Savedata.LoadDirect<PlantCondition, PlantConditionSavedata>( plantCondition, plantConditionSavedata );
				}
			}
		}

		/// <summary>
		/// Names the savedata type that OnSave returns and OnLoad casts to.
		/// </summary>
		public System.Type GetSavedataType()
		{
			return ( typeof( FoodstuffSpawnConditionRepositorySavedata ) );
		}
	}
}
