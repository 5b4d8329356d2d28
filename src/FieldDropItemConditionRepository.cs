/*
 * Builds one fallen-fruit condition per spawn point. On Start and then every frame, it hands each
 * condition the fruit-count range for its dropper kind. Trees get ranges for both the player and
 * the dragon, while grass and holes get a range only for the dragon. The repository applies no
 * timing of its own. Saving writes the whole list, and loading writes each saved entry into the
 * live condition found for its spawn point, so the list must exist before a load.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace BRIMELIN {
	public class FieldDropItemConditionRepository : SingletonMonoBehaviour<FieldDropItemConditionRepository>,ISavedataSerializer{
		[SerializeField]
		private FieldDropItemSpawnPointList fieldDropItemSpawnPointList;
		[SerializeField]
		private List<FieldDropItemCondition> fieldDropItemConditions;
		/// <summary>
		/// The grass minimum is 0, so a grass spot may be given no dragon fruit; its maximum is
		/// declared further down.
		/// </summary>
		[SerializeField]
		private int dragonGrassFruitsSpawnNumMin = 0;
		[SerializeField]
		private int playerTreeFruitsSpawnNumMin = 1;
		[SerializeField]
		private int playerTreeFruitsSpawnNumMax = 3;
		[SerializeField]
		private int dragonTreeFruitsSpawnNumMin = 1;
		[SerializeField]
		private int dragonTreeFruitsSpawnNumMax = 1;
		[SerializeField]
		private int dragonGrassFruitsSpawnNumMax = 1;
		[SerializeField]
		private int dragonHoleFruitsSpawnNumMin = 1;
		[SerializeField]
		private int dragonHoleFruitsSpawnNumMax = 2;
		protected override void Awake() {
			base.Awake();
			Initialize();
		}
        /// <summary>
        /// Start gives one restock pass before the first Update; Update then repeats it every
        /// frame.
        /// </summary>
        private void Start() {
            SpawnFruits();
        }
		void Update() {
            SpawnFruits();
		}
		private void Initialize() {
			fieldDropItemConditions = new List<FieldDropItemCondition>();
			NewGame();
		}
		public void NewGame() {
			fieldDropItemConditions.Clear();
			var fieldDropItemInfos = fieldDropItemSpawnPointList.list;
			for (int i = 0; i < fieldDropItemInfos.Count; i++) {
				// フィールドドロップアイテムの状態作成
				FieldDropItemCondition fdic = new FieldDropItemCondition();
				fdic.SpawnPoint = fieldDropItemInfos[i];
				fieldDropItemConditions.Add(fdic);
			}
		}
		public FieldDropItemCondition GetCondition(FieldDropItemSpawnPoint spawnPoint) {
			// A null argument is not rejected here; it matches the first condition whose
			// SpawnPoint is null, if there is one.
			for (int i = 0; i < fieldDropItemConditions.Count; i++) {
				if (fieldDropItemConditions[i].SpawnPoint == spawnPoint) {
					return fieldDropItemConditions[i];
				}
			}
			return null;
		}

        void SpawnFruits() {
			// フルーツを生成
            for (int i = 0; i < fieldDropItemConditions.Count; i++) {
                var fieldDropItemCondition = fieldDropItemConditions[i];
				// 場所ごとにフルーツを生成
                switch (fieldDropItemCondition.DropperType) {
                case FieldDropItemSpawnPoint.DropperType.kTree:
					// Arguments go player min, player max, dragon min, dragon max. With the
					// defaults, a tree gets 1 and 3 for the player and 1 and 1 for the dragon.
					fieldDropItemCondition.SpawnFruitsForPlayerAndDragon(
						playerTreeFruitsSpawnNumMin,
						playerTreeFruitsSpawnNumMax,
						dragonTreeFruitsSpawnNumMin,
						dragonTreeFruitsSpawnNumMax
					);
                    break;
                case FieldDropItemSpawnPoint.DropperType.kGrass:
					fieldDropItemCondition.SpawnFruitsForDragon(
						dragonGrassFruitsSpawnNumMin,
						dragonGrassFruitsSpawnNumMax
					);
                    break;
                case FieldDropItemSpawnPoint.DropperType.kHole:
					// Holes use their own dragon range, 1 and 2 by default, through the same
					// dragon-only call as grass.
					fieldDropItemCondition.SpawnFruitsForDragon(
						dragonHoleFruitsSpawnNumMin,
						dragonHoleFruitsSpawnNumMax
					);
                    break;
                default:
                    break;
                }
            }
        }
		#region セーブロードインターフェース
        public Savedata OnSave() {
			var savedata = new FieldDropItemConditionRepositorySavedata();
			FieldDropItemConditionSavedata.SaveDataList(out savedata.fieldDropItemConditions, fieldDropItemConditions);
			return savedata;
		}

		public void OnLoad(Savedata ld) {
			var savedata = ld as FieldDropItemConditionRepositorySavedata;
			for (int i = 0; i < savedata.fieldDropItemConditions.Count; i++) {
				var savedataFieldDropItemCondition = savedata.fieldDropItemConditions[i];
				FieldDropItemSpawnPoint fieldDropItemSpawnPoint = null;
				// Resolves the saved reference back to a live spawn point; entries that don't
				// resolve are skipped below.
				Savedata.LoadReference<FieldDropItemSpawnPoint>(out fieldDropItemSpawnPoint, savedataFieldDropItemCondition.spawnPoint);
				if (fieldDropItemSpawnPoint == null) {
					continue;
				}
				// This holds the live condition despite its name; the saved values are written
				// into it in place.
				FieldDropItemCondition savedataFieldDropItemConditions = GetCondition(fieldDropItemSpawnPoint);
				Savedata.LoadDirect<FieldDropItemCondition, FieldDropItemConditionSavedata>(savedataFieldDropItemConditions, savedataFieldDropItemCondition);
			}
		}

		public Type GetSavedataType() {
			return typeof(FieldDropItemConditionRepositorySavedata);
		}
		#endregion
	}
}
