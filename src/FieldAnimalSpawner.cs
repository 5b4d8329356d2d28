/*
 * Spawns and despawns field creatures for the SpawnArea children of this object. A coroutine waits
 * for game-start loading, caches one AnimalCondition per spawn point, then collects the areas;
 * Update does nothing until that list exists. Each frame, areas switch active by player proximity,
 * and a newly active area gets its default spawns. When no area is active, distant creatures are
 * destroyed; otherwise a timer spawns one creature per interval into a random eligible area.
 * Spawning claims a condition by setting IsSpawned, and FieldAnimalBase.DecrementActiveCount
 * lowers the counters that Spawn raises.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN {
	/// <summary>
	/// フィールド生物の生成クラス
	/// </summary>
	public class FieldAnimalSpawner : MonoBehaviour {
		
		#region parameter
		/// <summary>フィールド生物のプレハブ</summary>
		[SerializeField]
		GameObject prefab;
		/// <summary>生成インターバル 負の値でデフォルト生成のみ行う</summary>
		[SerializeField, Tooltip("負の値ならデフォルト生成のみ行う")]
		float spawnInterval = 20;
		/// <summary>全体数の上限</summary>
		[SerializeField, Tooltip("全体数の上限")]
		int maxActiveAnimalCount = 5;
		/// <summary>テイムエリアかどうか</summary>
		[SerializeField]
		bool isTamedArea;
		[SerializeField]
		[ImportableObjectReference]
		AnimalSpawnPoint[] animalSpawnPoints;
		/// <summary>ドロップアイテムが出るタイプかどうかのフラグ</summary>
		[SerializeField]
		bool isDropItemAnimal = false;
		/// <summary>デフォルトの向き</summary>
		[SerializeField, Tooltip("デフォルトの向きを設定")]
		Vector3 defaultRotation = Vector3.zero;
		#endregion


		[SerializeField, Tooltip("特定のパラメータを設定")]
		FieldAnimalParamBase animalParam;


		/// <summary>使用されているエリアの配列</summary>
		SpawnArea[] spawnAreas;
		/// <summary>スポーン可能なエリア</summary>
		List<SpawnArea> enableSpawnAreas = new List<SpawnArea> ();
		/// <summary>スポーン時間</summary>
		float spawnTimer = 0.0f;
		/// <summary>現在アクティブな生物の数</summary>
		int activeAnimalCount;
		/// <summary>スポーンさせるID</summary>
		int spawnIndex = -1;
		/// <summary>
		/// This array is index-aligned with animalSpawnPoints, so spawnIndex selects the same entry
		/// in both.
		/// </summary>
		AnimalCondition[] animalConditions;

		/// <summary>生成されたアニマルのリスト</summary>
		List<GameObject> animals = new List<GameObject>();

		/// <summary>一定距離以上になったら削除</summary>
		static readonly float DestroyDistance = 25;

		/// <summary>テイムされたエリアかどうか</summary>
		public bool IsTamedArea {
			get { return isTamedArea; }
		}
		/// <summary>アクティブな生物の数</summary>
		public int ActiveAnimalCount {
			get { return activeAnimalCount; }
			set { activeAnimalCount = value; }
		}

		/// <summary>
		/// 開始
		/// </summary>
		void Start () {
			StartCoroutine ( SpawnFieldAnimal () );
		}
		/// <summary>
		/// アニマルをスポーンさせる
		/// </summary>
		IEnumerator SpawnFieldAnimal () {
			// ゲーム開始時の生成が終わるまで待機
			while (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading) {
				// spawnAreas stays null while loading, which keeps Update idle.
				yield return null;
			}

			if ( animalSpawnPoints.IsNullOrEmpty() == false ){
				animalConditions = new AnimalCondition[animalSpawnPoints.Length];
				for (int i = 0; i < animalSpawnPoints.Length; i++) {
					var point = animalSpawnPoints [i];
					animalConditions [i] = SingletonMonoBehaviour<AnimalConditionRepository>.Instance.GetCondition (point);
				}
			}
			spawnAreas = GetComponentsInChildren<SpawnArea>();
		}
		void OnDestroy() {
			if ( animalConditions.IsNullOrEmpty() ) {
				return;
			}
			for (int i = 0; i < animalConditions.Length; i++) {
				var condition = animalConditions [i];
				// Destroying the spawner releases every spawn point it manages, whether or not a
				// creature is still alive.
				condition.IsSpawned = false;
			}
		}
		/// <summary>
		/// 生成処理
		/// </summary>
		void Update() {
			if (spawnAreas.IsNullOrEmpty() ) {
				return;
			}
			CheckActiveArea ();
			if (IsExistsActiveArea () == false) {
				// Only creatures at least 25 units from the player are destroyed. Closer ones stay
				// until a later frame.
				DespawnAll ();
				return;
			}
			// A negative interval disables timed spawning. Creatures then appear only through
			// FirstSpawn when an area activates.
			if (spawnInterval < 0) {
				return;
			}

			spawnTimer += Time.deltaTime;
			if (spawnTimer >= spawnInterval) {
				// The timer resets before the other checks, so a failed attempt waits a full
				// interval. For example, with 20 seconds and the cap reached, the next try comes
				// 20 seconds later.
				spawnTimer = 0.0f;

				SetEnableSpawnArea ();
				List<SpawnArea> enableSpawnArears = enableSpawnAreas;
				// IsNextSpawn is evaluated last because it claims a condition as a side effect.
				// The two cheaper checks short-circuit first, so no spawn point is claimed when
				// nothing would spawn.
				if ( activeAnimalCount < maxActiveAnimalCount && enableSpawnArears.Count > 0 && IsNextSpawn () ) {
					int spawnId = Random.Range ( 0 , enableSpawnArears.Count );
					Spawn ( enableSpawnArears[spawnId] );
				}
			}
		}

		/// <summary>
		/// 生成させることが出来るか
		/// </summary>
		/// <returns><c>true</c>, スポーンさせることが出来る, <c>false</c>, スポーンさせることが出来ない.</returns>
		bool IsNextSpawn(){
			// Drop-item creatures follow their own rule and ignore the tamed check below.
			if (isDropItemAnimal) {
				return IsNextSpawnFoodAnimal ();
			}

			if (animalConditions.IsNullOrEmpty ()) {
				// Without spawn points every attempt succeeds, and spawnIndex keeps its earlier
				// value, initially -1.
				return true;
			}
			for (int i = 0; i < animalConditions.Length; i++) {
				var condition = animalConditions [i];
				// The first free spawn point whose tamed state matches this area's flag is claimed
				// immediately, so the next call cannot pick it again.
				if (condition.IsSpawned == false && condition.IsTamed == isTamedArea) {
					spawnIndex = i;
					condition.IsSpawned = true;
					return true;
				}
			}
			spawnIndex = -1;
			return false;
		}
		/// <summary>
		/// エサ出現アニマルを生成可能かどうかを返す
		/// </summary>
		/// <returns></returns>
		bool IsNextSpawnFoodAnimal() {
			for (int i = 0; i < animalConditions.Length; i++) {
				// A spawn point is skipped until its drop-item timer, restarted by
				// FieldAnimalBase.DropItem, reports that the span has passed.
				if (animalConditions [i].CheckDropItemTimeSpan () == false) {
					continue;
				}
				if (animalConditions [i].IsSpawned) {
					continue;
				}
				spawnIndex = i;
				animalConditions [i].IsSpawned = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// スポーンさせる
		/// </summary>
		void Spawn (SpawnArea area) {
			AnimalSpawnPoint point = null;
			// spawnIndex -1 means no spawn point. The creature then gets no condition, and its
			// tamed and spawned flags stay inert.
			if ( spawnIndex > -1 && animalSpawnPoints.IsNullOrEmpty () == false) {
				point = animalSpawnPoints [spawnIndex];
			}
			Vector3 spawnPos = area.CalcSpawnPos ( transform.position );
			Quaternion rot = Quaternion.Euler( defaultRotation );
			// Creatures are parented to the spawner and also kept in the animals list for
			// DespawnAll.
			GameObject spawned = Instantiate<GameObject> ( prefab , spawnPos , rot , transform );
			animals.Add ( spawned );
			var replacer = spawned.GetComponentInChildren<ModelPrefabReplacer> ();
			GameObject model;
			// A spawn point with colour data swaps in its model prefab before ReplaceModel runs.
			// Otherwise the replacer keeps its current prefab.
			if (point && point.colorData) {
				model = point.colorData.modelPrefab;
				if (model) {
					replacer.ModelPrefab = model;
				}
			}
			replacer.ReplaceModel ();
			var animal = spawned.GetComponentInChildren<FieldAnimalBase> ();
			// A parameter asset set on the spawner overrides the one on the prefab.
			if (animalParam) {
				animal.Param = animalParam;
			}
			animal.SpawnedArea = area;
			animal.Spawner = this;
			animal.Rarity = DecideRarity ( area );
			if ( point) {
				animal.SpawnPoint = point;
			}
			area.ActiveAnimalCount += 1;
			// These are the counts that FieldAnimalBase.DecrementActiveCount lowers again.
			ActiveAnimalCount += 1;
		}
		/// <summary>
		/// プレイヤーから一定以下の距離に存在していたアニマルを消去
		/// </summary>
		void DespawnAll() {
			if (animals.Count == 0) {
				return;
			}
			PlayerController player = PlayerController.ActiveInstance;
			if (player == null) {
				return;
			}
			// Squared distances avoid square roots. The 25-unit radius becomes 625.
			float destroyDist = DestroyDistance * DestroyDistance;
			// The loop runs backwards so RemoveAt keeps unvisited indices valid. Entries already
			// destroyed elsewhere are dropped from the list too.
			for (int i = animals.Count - 1; i >= 0; i--) {
				if (animals [i] != null) {
					var differ = animals[i].transform.position - player.transform.position;
					var dist = differ.sqrMagnitude;
					if (dist < destroyDist) {
						continue;
					}
					Destroy (animals[i]);
				}
				animals.RemoveAt (i);
			}
		}

		/// <summary>
		/// レアリティを決める
		/// </summary>
		/// <returns>レアリティ</returns>
		/// <param name="spawnArea">スポーンするエリア</param>
		int DecideRarity ( SpawnArea spawnArea ) {
			float maxRate = 0.0f;
			var probabilities = spawnArea.Probabilities;
			for ( int j = 0 ; j < probabilities.Length ; j++ ) {
				maxRate += probabilities[j].probability;
			}
			// Weighted roulette example: weights 60, 30, 10 give maxRate 100. A roll of 75 passes
			// 60 and falls into (60, 90], giving the second rarity.
			float roulette = Random.Range ( 0.0f , maxRate );
			float total = 0.0f;
			for ( int j = 0 ; j < probabilities.Length ; j++ ) {
				float nextTotal = total + probabilities[j].probability;
				if ( total < roulette && roulette <= nextTotal ) {
					return probabilities[j].rarity;
				}
				total = nextTotal;
			}
			// A roll of exactly 0 satisfies no half-open band, so it falls back to the first
			// entry.
			return probabilities[0].rarity;
		}

		/// <summary>
		/// スポーン可能なエリアの設定
		/// </summary>
		void SetEnableSpawnArea () {
			enableSpawnAreas.Clear ();
			for ( int i = 0 ; i < spawnAreas.Length ; i++ ) {
				if ( spawnAreas[i].IsSpawnEnable () ) {
					enableSpawnAreas.Add ( spawnAreas[i] );
				}
			}
		}
		/// <summary>
		/// アクティブエリアが存在するか
		/// </summary>
		/// <returns><c>true</c>アクティブエリアあり, <c>false</c>, アクティブエリアなし.</returns>
		bool IsExistsActiveArea () {
			foreach (var area in spawnAreas) {
				if (area.IsAreaActive) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// プレイヤーが付近のアクティブエリアかを判定する
		/// </summary>
		void CheckActiveArea () {
			foreach ( var area in spawnAreas ) {
				var isActive = area.IsPlayerWithinArea();
				if (area.IsAreaActive != isActive) {
					// Only a change in state is acted on, so FirstSpawn runs once each time an
					// area becomes active, not every frame.
					area.IsAreaActive = isActive;
					//アクティブエリアになったら初回生成
					if (area.IsAreaActive) {
						FirstSpawn (area);
					}
				}
			}
		}
		/// <summary>
		/// アクティブエリアになったときの初回生成処理
		/// </summary>
		/// <param name="area">アクティブになったエリア</param>
		void FirstSpawn (SpawnArea area) {
			for (int i = 0; i < area.DefaultSpawnCount; i++) {
				// Up to DefaultSpawnCount attempts are made, stopping early at either cap. A
				// failed IsNextSpawn uses up one attempt without stopping the loop.
				if (activeAnimalCount >= maxActiveAnimalCount) {
					return;
				}
				if ( area.IsActiveAnimalMax () ) {
					return;
				}
				if (IsNextSpawn ()) {
					Spawn ( area );
				}
			}
		}
	}
}
