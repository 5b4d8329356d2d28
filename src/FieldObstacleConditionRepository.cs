/*
 * Builds one obstacle condition per spawn point when the object wakes and on each new game, and
 * looks a condition up by its spawn point. It does no per-frame work of its own. Loading writes
 * each saved entry into the live condition found for that entry's spawn point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN {
	public class FieldObstacleConditionRepository : SingletonMonoBehaviour<FieldObstacleConditionRepository>, ISavedataSerializer{
		[SerializeField]
		private FieldObstacleSpawnPointList fieldObstacleSpawnPointList;
		[SerializeField]
		private List<FieldObstacleCondition> fieldObstacleConditions;
		
		protected override void Awake() {
			base.Awake();
			Initialize();
		}
		private void Initialize() {
			// The serialized list is replaced with an empty one, so the spawn-point list alone
			// decides which conditions exist.
			fieldObstacleConditions = new List<FieldObstacleCondition>();
			NewGame();
		}
		public void NewGame() {
			// Clearing first lets NewGame run again without leaving two conditions for one spawn
			// point.
			fieldObstacleConditions.Clear();
			var fieldObstacleInfos = fieldObstacleSpawnPointList.list;
			for (int i = 0; i < fieldObstacleInfos.Count; i++) {
				// フィールド障害物の状態作成
				FieldObstacleCondition foc = new FieldObstacleCondition();
				foc.SpawnPoint = fieldObstacleInfos[i];
				fieldObstacleConditions.Add(foc);
			}
		}
        
		public FieldObstacleCondition GetCondition(FieldObstacleSpawnPoint spawnPoint) {
			for (int i = 0; i < fieldObstacleConditions.Count; i++) {
				if (fieldObstacleConditions[i].SpawnPoint == spawnPoint) {
					return fieldObstacleConditions[i];
				}
			}
			return null;
		}
		#region セーブロードインターフェース
        public Savedata OnSave() {
			var savedata = new FieldObstacleConditionRepositorySavedata();
			// Every condition is written out in list order.
			FieldObstacleConditionSavedata.SaveDataList(out savedata.fieldObstacleConditions, fieldObstacleConditions);
			return savedata;
		}

		public void OnLoad(Savedata ld) {
			var savedata = ld as FieldObstacleConditionRepositorySavedata;
			for (int i = 0; i < savedata.fieldObstacleConditions.Count; i++) {
				var savedataFieldObstacleCondition = savedata.fieldObstacleConditions[i];
				FieldObstacleSpawnPoint fieldObstacleSpawnPoint = null;
				Savedata.LoadReference<FieldObstacleSpawnPoint>(out fieldObstacleSpawnPoint, savedataFieldObstacleCondition.spawnPoint);
				// Entries whose spawn point no longer resolves are skipped; live conditions with
				// no saved entry keep their new-game state.
				if (fieldObstacleSpawnPoint == null) {
					continue;
				}
				FieldObstacleCondition fieldObstacleCondition = GetCondition(fieldObstacleSpawnPoint);
				Savedata.LoadDirect<FieldObstacleCondition, FieldObstacleConditionSavedata>(fieldObstacleCondition, savedataFieldObstacleCondition);
			}
		}

		public Type GetSavedataType() {
			return typeof(FieldObstacleConditionRepositorySavedata);
		}
		#endregion
	}
}
