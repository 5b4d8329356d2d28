/*
 * Base class for field creatures. It holds rarity, the parameter asset, the spawner and area
 * links, and an AnimalCondition record, and gives derived behaviour shared helpers.
 * FieldAnimalSpawner sets these through the setters after instantiating. Setting SpawnPoint
 * fetches the condition from AnimalConditionRepository, and IsTamed and IsSpawned read and write
 * through that record. Start finds the player by tag, and the distance, facing and effect helpers
 * measure against that transform. DropItem spawns foodstuff items once per instance and restarts
 * the condition's drop timer. OnDestroy clears IsSpawned so the spawner can claim that spawn point
 * again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN {
	/// <summary>
	/// フィールド生物のベースクラス
	/// </summary>
	public class FieldAnimalBase : MonoBehaviour {

		/// <summary>レアリティインジケータ</summary>
		[SerializeField]
		protected RarityViewer rarityViewer;
		/// <summary>ドロップアイテム</summary>
		[SerializeField]
		GameObject dropItem;
		/// <summary>アニマルの生成ポイント参照</summary>
		[SerializeField]
		AnimalSpawnPoint spawnPoint;
		/// <summary>パラメータ</summary>
		[SerializeField]
		protected FieldAnimalParamBase param;

		/// <summary>レアリティ</summary>
		[SerializeField, Range (1, 5)]
		protected int rarity =1;
		/// <summary>レアリティの最大値</summary>
		public static readonly int MaxRarity = 5;


		/// <summary>生物生成クラス</summary>
		protected FieldAnimalSpawner spawner;
		/// <summary>生成されたエリア</summary>
		protected SpawnArea spawnedArea;
		/// <summary>プレイヤー</summary>
		protected Transform player;
		/// <summary>プレイヤーに触れたかどうか</summary>
		protected bool isContactPlayer;


		/// <summary>アニメーション</summary>
		protected Animator animator;


		/// <summary>この生物に紐づけられている状態クラスへの参照</summary>
		protected AnimalCondition animalCondition;


		/// <summary>アニマルの状態</summary>
		public enum AnimalState {
			WALK,
			SEARCH,
			ESCAPE,
			RUSH,
			BACK,
			REST,
			HIDE,
			DEAD,
			NONE,
		}


		/// <summary>ドロップアイテムを出現させたかどうかのフラグ</summary>
		protected bool isDropItem;

		/// <summary>パラメータの設定</summary>
		public FieldAnimalParamBase Param {
			set { param = value; }
		}
		/// <summary>エリアへの参照</summary>
		public FieldAnimalSpawner Spawner {
			set { spawner = value; }
		}
		/// <summary>このアニマルが生成されたエリアへの参照</summary>
		public SpawnArea SpawnedArea {
			set { spawnedArea = value; }
		}
		/// <summary>レアリティの設定</summary>
		public int Rarity {
			// The value is not clamped here. A rarity outside the 1 to 5 Inspector range, for
			// example one read from an area's probability table, passes unchanged to
			// SetRarityViewer.
			set { rarity = value; }
		}
		public AnimalSpawnPoint SpawnPoint{
			set {
				spawnPoint = value;
				// The condition is looked up by this spawn point. Until this setter runs,
				// animalCondition is null, so IsTamed and IsSpawned read false and their setters
				// do nothing.
				animalCondition = SingletonMonoBehaviour<AnimalConditionRepository>.Instance.GetCondition (spawnPoint);
			}
		}
		public bool IsTamed {
			get { return animalCondition != null && animalCondition.IsTamed; }
			set {
				if (animalCondition != null) {
					animalCondition.IsTamed = value;
				}
			}
		}
		public bool IsSpawned {
			get { return animalCondition != null && animalCondition.IsSpawned; }
			set {
				if (animalCondition != null) {
					animalCondition.IsSpawned = value;
				}
			}
		}
		public AnimalCondition Condition {
			get { return animalCondition; }
		}

		/// <summary>
		/// アニメーションが終了しているかどうか
		/// </summary>
		public bool IsAnimationFinished() {
			if (animator == null) {
				return true;
			}
			// Only layer 0 is checked. A value of 1 or more means the current state has played
			// through at least once; for a looping state the time keeps growing, so this stays
			// true after the first cycle.
			return animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f;
		}
		/// <summary>ドロップアイテムを出したかどうかのフラグ</summary>
		public bool IsDropItem{
			get { return isDropItem; }
		}

		/// <summary>ドロップアイテムの配置間隔</summary>
		static readonly float DropItemInerval = 0.3f;

		/// <summary>
		/// プレイヤーの参照を取得する
		/// </summary>
		protected virtual void Start () {
			GameObject playerObject = GameObject.FindWithTag ("Player");
			// UnityEngine.Object converts to bool, so this test is false both when no tagged
			// object exists and when the found object has been destroyed.
			if ( playerObject != false ) {
				player = playerObject.transform;
			}
		}

		/// <summary>
		/// 削除されるときの処理
		/// </summary>
		protected virtual void OnDestroy() {
			if (animalCondition != null) {
				// Releasing the flag lets FieldAnimalSpawner.IsNextSpawn pick this spawn point for
				// a new creature.
				animalCondition.IsSpawned = false;
			}
		}

		/// <summary>
		/// レアリティパーティクルの設定
		/// </summary>
		protected virtual void SetRarityViewer(){
			if (rarityViewer) {
				rarityViewer.SetRarity (rarity);
			}
		}

		/// <summary>
		/// プレイヤーが近づいてきたかどうかを判定する
		/// </summary>
		protected virtual bool IsNoticePlayer (float noticeDist) {
			if (player == null) {
				return false;
			}

			// The comparison is inclusive. A notice distance of 4 reacts at exactly 4 units. With
			// no player found this is always false.
			return CalcPlayerDistance () <= noticeDist;
		}

		/// <summary>
		/// プレイヤーとの相対距離を求める
		/// </summary>
		/// <returns>プレイヤーとの相対距離</returns>
		protected virtual float CalcPlayerDistance () {
			return CalcDistance (player);
		}
		/// <summary>
		/// ドラゴンとの距離を求める
		/// </summary>
		/// <returns>ドラゴンとの相対距離</returns>
		protected virtual float CalcDragonDistance () {
			GameObject dragon = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon ();
			Transform dragonTransform = dragon != null ? dragon.transform : null;
			// A missing dragon yields a null transform, which CalcDistance turns into its 10000
			// sentinel, so distance checks against it fail.
			return CalcDistance (dragonTransform);
		}

		/// <summary>
		/// 目的地を求め返す
		/// </summary>
		/// <returns>目的地</returns>
		/// <param name="spawnPosition">スポーン位置</param>
		/// <param name="minDistance">距離の最小値</param>
		/// <param name="maxDistance">距離の最大値</param>
		protected virtual Vector3 CalcWalkDestination ( Vector3 spawnPosition , float minDistance , float maxDistance ) {
			float randomDistance = Random.Range ( minDistance , maxDistance );
			// The integer Range excludes 360, so the angle is a whole degree from 0 to 359 before
			// conversion to radians.
			float randomDegree = (float)Random.Range ( 0 , 360 ) * Mathf.Deg2Rad;

			Vector3 randomVector = new Vector3 ( Mathf.Cos ( randomDegree ) , 0 , Mathf.Sin ( randomDegree ) );
			// The offset lies in the XZ plane, so the destination keeps the spawn height. For
			// example, 90 degrees at distance 2 gives spawnPosition plus (0, 0, 2), give or take
			// float rounding.
			Vector3 destination = spawnPosition + (randomVector * randomDistance); 
			return destination;
		}

		/// <summary>
		/// プレイヤーの方向を見る
		/// </summary>
		/// <param name="rotMax">最大回転量</param>
		/// <param name="isReverse">逆方向を向くかどうか</param>
		protected virtual void LookAtToPlayer ( float rotMax , bool isReverse = false ) {
			if (player == null) {
				return;
			}

			Vector3 pos = this.transform.position;
			// Levelling the height makes the look rotation turn only around the vertical axis.
			pos.y = player.position.y;
			// When isReverse is set the vector points from the player to this creature, so it
			// turns away from the player.
			Vector3 targetPos = isReverse ? pos - player.position : player.position - pos;
			Quaternion rot = Quaternion.LookRotation ( targetPos );
			// rotMax caps the turn in degrees for each call, so repeated calls ease toward the
			// target facing.
			transform.rotation = Quaternion.RotateTowards ( transform.rotation , rot , rotMax );
		}

		/// <summary>
		/// アイテムを落とさせる
		/// </summary>
		/// <param name="dropPos">落とす位置</param>
		protected virtual void DropItem (Vector3 dropPos) {
			if (dropItem == null) {
				return;
			}
			// The flag makes the drop happen only once per instance, even if DropItem is called
			// again.
			if (isDropItem) {
				return;
			}
			// Restarting the condition's stopwatch is what IsNextSpawnFoodAnimal checks through
			// CheckDropItemTimeSpan before this spawn point may spawn again.
			animalCondition.ResetDropItemStopWatch ();
			// The main item goes exactly at dropPos and is bound to the spawn point's own
			// foodstuff point. Extra points are laid out in a grid around it.
			CreateDropItem ( dropPos , spawnPoint.spawnPoint );
			FoodstuffSpawnPoint[] additionalPoints = spawnPoint.additionalSpawnPoints;
			if ( additionalPoints != null ) {
				int pointLength = additionalPoints.Length;
				int[] ids = new int[pointLength];
				for ( int i = 0; i < pointLength; i++ ) {
					ids[i] = i;
				}
				//短辺数
				int baseSide = 3;
				//ドロップアイテムの出現地点の全体数に対する辺の数
				float sideFloat = Mathf.Sqrt ( pointLength );
				//切り上げる
				int side = Mathf.CeilToInt ( sideFloat );
				//奇数にする
				side = side % 2 != 0 ? side : side + 1;
				//最低数にする
				side = Mathf.Max ( side , baseSide );
				// Worked grid: 8 extra points give sqrt 2.83, ceiling 3, already odd and at least
				// 3, so side is 3. Ten points give ceiling 4, bumped to 5.
				for ( int i = 0; i < pointLength; i++ ) {
					int index = Random.Range ( i , pointLength );
					int temp = ids[i];
					ids[i] = ids[index];
					// This swap is a Fisher–Yates shuffle done in place. Each pass takes a
					// not-yet-used id, so no two extra items share a grid cell, and
					// additionalPoints[i] gets a random cell.
					ids[index] = temp;

					//横
					int width =  ids[i] % side - ( side - 1 ) / 2;
					//奥
					int height = ids[i] / side - ( side - 1 ) / 2;
					FoodstuffSpawnPoint spawnPoint = additionalPoints[i];
					Vector3 pos = dropPos;
					pos.x +=  width * DropItemInerval;
					pos.z += height * DropItemInerval;
					// Every extra item is also raised by 0.3 above dropPos.
					pos.y += DropItemInerval;
					CreateDropItem ( pos , spawnPoint );
				}
			}
			isDropItem = true;
		}
		/// <summary>
		/// ドロップアイテムの生成
		/// </summary>
		/// <param name="pos">生成位置</param>
		/// <param name="spawnPoint">スポーン位置</param>
		protected void CreateDropItem ( Vector3 pos , FoodstuffSpawnPoint spawnPoint  ) {
			GameObject item = Instantiate<GameObject> ( dropItem , pos , Quaternion.identity );
			// The new item's FoodstuffSpawner is bound to the given spawn point, so it is tied to
			// that point.
			var spawner = item.GetComponent<FoodstuffSpawner> ();
			spawner.SpawnPoint = spawnPoint;
		}

		/// <summary>
		/// アクティブなキャラクターの数を減らす
		/// </summary>
		protected virtual void DecrementActiveCount () {
			if (spawner) {
				// This undoes the two increments made in FieldAnimalSpawner.Spawn. Missing links
				// are skipped.
				spawner.ActiveAnimalCount -= 1;
			}
			if (spawnedArea) {
				spawnedArea.ActiveAnimalCount -= 1;
			}
		}

		/// <summary>
		/// ナビメッシュの目的地の設定
		/// </summary>
		/// <param name="agent">エージェント</param>
		/// <param name="to">目的値</param>
		protected virtual void SetNavMeshDestination ( NavMeshAgent agent , Vector3 to ) {
			// A destination is set only while the current path is not marked invalid.
			if (agent.pathStatus != NavMeshPathStatus.PathInvalid) {
				agent.SetDestination (to);
			}
		}

		/// <summary>
		/// アニメレータのセットアップ
		/// </summary>
		protected virtual void SetUpAnimator () {
			if (animator == null) {
				return;
			}

			// 不要なアバターを削除する
			Animator[] animators = GetComponentsInChildren<Animator> ();
			foreach (Animator anim in animators) {
				if (animator == anim) {
					continue;
				}

				// Each extra child Animator gives its avatar to the main animator and is then
				// destroyed. With several children, the last one visited supplies the avatar.
				animator.avatar = anim.avatar;
				Destroy (anim);
			}
		}
		/// <summary>
		/// アニメーションを変更する
		/// </summary>
		/// <param name="name">アニメーション名</param>
		/// <param name="duration">遷移時間</param>
		protected void ChangeAnimation (string name , float duration = 0.3f) {
			if (animator == null) {
				return;
			}
			// The cross-fade runs on layer 0, takes duration in seconds and starts the target
			// state from its beginning.
			animator.CrossFadeInFixedTime (name , duration , 0 , 0.0f);
		}

		/// <summary>
		/// 対象との距離を求める
		/// </summary>
		/// <returns>対象との距離 対象がいない場合は十分に大きな値</returns>
		/// <param name="target">対象</param>
		protected float CalcDistance (Transform target) {
			if (target == null) {
				// The 10000 sentinel makes any realistic distance threshold fail when there is no
				// target.
				return 10000.0f;
			}
			return Vector3.Distance (target.position, transform.position);
		}

		//--------------デバック系---------------------
		/// <summary>
		/// ナビメッシュのパスを表示
		/// </summary>
		/// <param name="agent">ナビメッシュエージェント</param>
		protected void DrawDebugPath ( NavMeshAgent agent ) {
			// Each pair of neighbouring corners is drawn as one segment. A path with fewer than
			// two corners draws nothing.
			for ( int i = 0; i < agent.path.corners.Length - 1; i++ ) {
				Debug.DrawLine ( agent.path.corners[i] , agent.path.corners[i + 1] );
			}
		}

	
		/// <summary>
		/// ドラゴンに食べられて消す距離
		/// </summary>
		/// <param name="eatDistance">食べられる距離</param>
		protected bool IsEatenByDragon ( float eatDistance ) {
			// Only while the player is riding the dragon can the creature be eaten. The distance
			// is then measured to the player transform.
			if ( SingletonMonoBehaviour<DragonStatus>.Instance.IsRide == false ) {
				return false;
			}
			return CalcPlayerDistance () <= eatDistance; 
		}

		/// <summary>
		/// コルーチンの停止
		/// </summary>
		/// <param name="coroutine">コルーチン</param>
		protected void StopState ( IEnumerator coroutine ) {
			if (coroutine != null) {
				StopCoroutine ( coroutine );
				coroutine = null;
			}
		}

		/// <summary>
		/// プレイヤーの位置にエフェクトを出す
		/// </summary>
		/// <param name="effectPrefab">エフェクトプレハブ</param>
		/// <param name="self">自身の位置取得用</param>
		/// <param name="target">プレイヤー取得用</param>
		///<param name="distanceRatio">selfとtargetの間に出すエフェクトの比率</param> 
		/// <param name="scale">サイズ</param>
		/// <param name="isUseRandomOffset">ランダムずらしを利用するかどうか</param>
		protected virtual void CreateEffectToPlayer (GameObject effectPrefab, Transform self, Transform target, int effectNum, float distanceRatio = 0.5f, float scale = 1.0f, bool isUseRandomOffset = true) {
			if (effectPrefab == null) {
				return;
			}
			if (target == null) {
				return;
			}

			// Lerp goes from target to self. A ratio of 0 is at the target, 1 is at self, and the
			// default 0.5 is the midpoint.
			Vector3 centerPos = Vector3.Lerp( target.position, self.position, distanceRatio );

			// All effects share one centre. An effectNum of 0 spawns none.
			for (int i = 0; i < effectNum; i++) {
				CreateEffect ( effectPrefab, centerPos, scale, isUseRandomOffset );
			}

			// The dust sound plays once per call, however many effects were spawned.
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot (SEPlayer.Channel.kStandard , SEPlayer.Key.kFieldDustsmoke);
		}

		/// <summary>
		/// プレハブが生成されるポジション、処理はここから
		/// </summary>
		/// <param name="prefab">エフェクトのプレハブ</param>
		/// <param name="posCenter">センターのポジション</param>
		/// <param name="scale">サイズ</param>
		/// <param name="isUseRandomOffset">ランダムずらしを利用するかどうか</param>
		protected void CreateEffect (GameObject prefab, Vector3 posCenter, float scale, bool isUseRandomOffset = true) {
			Vector3 offsetPos = Vector3.zero;
			if (isUseRandomOffset) {
				// X and Z shift by up to 0.75 either way. Y shifts only upward, 0 to 0.4, so
				// effects never start below the centre.
				offsetPos = new Vector3 (
					Random.Range( -0.75f, 0.75f ),
					Random.Range( 0.0f, 0.4f ),
					Random.Range( -0.75f, 0.75f )
				);
			}
			GameObject effect = Instantiate (prefab, posCenter + offsetPos, Quaternion.identity);
			// The scale is written only when it differs from 1, so the default call keeps the
			// prefab's own scale.
			if ( !Mathf.Approximately( scale, 1.0f) ) {
				effect.transform.localScale = new Vector3 (scale, scale, scale);
			}
		}


		/// <summary>
		/// ベクトルが右か左か
		/// </summary>
		/// <returns><c>true</c>右<c>false</c>左</returns>
		/// <param name="baseVec">判定がターゲットのベクトル</param>
		/// <param name="judgeVec">判定が当たるベクトル</param>
		protected virtual bool IsVecRight (Vector3 baseVec, Vector3 judgeVec) {
			Vector3 outer = Vector3.Cross ( baseVec , judgeVec );
			float dot = Vector3.Dot ( outer , Vector3.up );
			// The result is the sign of the cross product's Y. For base (0,0,1) and judge (1,0,0)
			// the cross is (0,1,0), giving true (right). Parallel vectors give 0 and also count as
			// right.
			return dot >= 0.0f;
		}

		/// <summary>
		/// アクティブなエリア内にいるか
		/// </summary>
		/// <returns><c>true</c>, アクティブエリア内 <c>false</c>, エリア外.</returns>
		protected bool IsWithinActiveArea(){
			if (spawnedArea == null) {
				// With no spawn area assigned the creature always counts as inside.
				return true;
			}

			var areaCenter = spawnedArea.transform.position; 
			var areaRadius = spawnedArea.AreaActiveDistance;
			var distance = Vector3.SqrMagnitude (areaCenter - transform.position);
			// Squared values avoid a square root. A radius of 10 compares against 100.
			return distance <= areaRadius * areaRadius;
		}

		//ベジェ曲線
		public static Vector3 CalcBezierCurve ( Vector3 start , Vector3 end , Vector3 point , float t ) {
			// This is a quadratic Bezier with control point `point`. t = 0 gives start, t = 1
			// gives end, and t = 0.5 gives 0.25 start + 0.5 point + 0.25 end.
			return (1 - t) * (1 - t) * start + 2 * ( 1 - t ) * t * point + t * t * end;
		}
	}
}
