/*
 * Keeps one creature condition per spawn point, built at wake-up and on each new game. Only the
 * first spawn point's creature starts tamed, and tamed permanently. Each frame it checks a
 * game-time stopwatch; once the set hour passes, every condition updates its tamed days and the
 * stopwatch is re-anchored. Loading matches saved entries to live conditions by spawn point, so
 * NewGame must have built the list first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace BRIMELIN {
	public class AnimalConditionRepository : SingletonMonoBehaviour<AnimalConditionRepository>, ISavedataSerializer{
		[SerializeField]
		private AnimalSpawnPointList animalSpawnPointList;
		[SerializeField]
		private List<AnimalCondition> animalConditions;
		[SerializeField]
		private GameTimeStopwatch tamedDaysUpdateStopwatch;
		[SerializeField, Range(0,23)]
		private int tamedDaysUpdateHours = 4;
		protected override void Awake() {
			base.Awake();
			Initialize();
		}
		private void Initialize() {
			// The list is rebuilt here, so serialized entries are discarded; their count only sets
			// the new list's capacity.
			animalConditions = new List<AnimalCondition>(animalConditions.Count);
			tamedDaysUpdateStopwatch = new GameTimeStopwatch();
			NewGame();
		}
		void Update() {
		    UpdateTamedDays();
		}
		public void NewGame() {
			animalConditions.Clear();
			tamedDaysUpdateStopwatch.Reset();
			var animalTempSpawnPointInfos = animalSpawnPointList.list;
			for (int i = 0; i < animalTempSpawnPointInfos.Count; i++) {
                // ペットの状態作成
                AnimalCondition ac = new AnimalCondition();
				ac.SpawnPoint = animalTempSpawnPointInfos[i];
				// Which creature starts tamed depends only on the order of the spawn-point list.
				if(i == 0)
				{
					ac.IsTamedParmanently = true;
					ac.IsTamed = true;
				}
                animalConditions.Add(ac);
            }

        }
		public AnimalCondition GetCondition(AnimalSpawnPoint spawnPoint) {
			if(spawnPoint == null) {
				return null;
			}
			for(int i = 0; i < animalConditions.Count; i++) {
				// Matching is by reference, so the first condition holding that exact spawn point
				// is returned.
				if(animalConditions[i].SpawnPoint == spawnPoint) {
					return animalConditions[i];
				}
			}
			return null;
		}
        void UpdateTamedDays() {
            var timer = SingletonMonoBehaviour<GameTimer>.Instance;
			// チェック間隔を超えているか比較
			if(tamedDaysUpdateStopwatch.IsPastOclock(tamedDaysUpdateHours, 1)) {
				for(int i = 0; i < animalConditions.Count; i++) {
					var animalCondtion = animalConditions[i];
					// 猫の状態更新
					animalCondtion.UpdateTamedDays();
				}
				int day = timer.GameTime.Days;
				// ストップウォッチを再設定
				tamedDaysUpdateStopwatch.Reset(new TimeSpan(day, tamedDaysUpdateHours, 0, 0));
			}
		}
		#region セーブロードインターフェース
        public Savedata OnSave() {
			var savedata = new AnimalConditionRepositorySavedata();
            AnimalConditionSavedata.SaveDataList(out savedata.animalConditions, animalConditions);
            return savedata;
        }

        public void OnLoad(Savedata ld) {
			var savedata = ld as AnimalConditionRepositorySavedata;
			for (int i = 0; i < savedata.animalConditions.Count; i++) {
				var savedataAnimalCondition = savedata.animalConditions[i];
				AnimalSpawnPoint animalSpawnPoint = null;
				Savedata.LoadReference<AnimalSpawnPoint>(out animalSpawnPoint,savedataAnimalCondition.spawnPoint);
				// Saved entries whose spawn point can't be resolved are skipped; live conditions
				// with no saved entry keep what NewGame gave them.
				if(animalSpawnPoint == null) {
					continue;
				}
				AnimalCondition animalCondition = GetCondition(animalSpawnPoint);
				Savedata.LoadDirect<AnimalCondition,AnimalConditionSavedata>(animalCondition,savedataAnimalCondition);
			}
        }
		
		public Type GetSavedataType() {
			return typeof(AnimalConditionRepositorySavedata);
		}
		#endregion
	}
}
