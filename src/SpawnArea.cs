/*
 * Describes one spawn zone for field animals: it counts its live animals against a cap, decides
 * whether a new spawn may happen now, and picks a random spawn point around itself. IsAreaActive
 * and ActiveAnimalCount change only through their setters. IsSpawnEnable reads both values, and
 * CalcSpawnPos then places the animal in a ring around the area, with its height chosen by
 * coodinateY.
 */
using UnityEngine;

namespace BRIMELIN {
public class SpawnArea : MonoBehaviour
{
	[SerializeField] private float areaRadius = 3.0f;
	/// <summary>
	/// IsActiveAnimalMax tests this cap with &lt;=, so a cap of 0 counts as full from the start.
	/// </summary>
	[SerializeField] private int maxActiveAnimalCount = 1;
	[SerializeField] private float areaActiveDistance = 20.0f;
	[SerializeField] private RarityProbability[] probabilities;
	[SerializeField] private Vector3 forceOffset = Vector3.zero;

	[SerializeField] private float noSpawnAreaRadius;
	[SerializeField] private int defaultSpawnCount;
	[SerializeField] private bool enableGizmo = true;

	[SerializeField] private float spawnablePlayerDistance;

	[SerializeField] private TypeOfCoordinateY coodinateY;
	private int activeAnimalCount = 0;
	private bool isAreaActive = false;
	
	public RarityProbability[] Probabilities {
		get {
			return probabilities;
		}
	}

	public float AreaRadius {
		get {
			return areaRadius;
		}
	}

	public int ActiveAnimalCount {
		get {
			return activeAnimalCount;
		}
		set {
			activeAnimalCount = value;
		}
	}

	public int DefaultSpawnCount {
		get {
			return defaultSpawnCount;
		}
	}

	public bool IsAreaActive {
		get {
			return isAreaActive;
		}
		set {
			isAreaActive = value;
		}
	}

	public float AreaActiveDistance {
		get {
			return areaActiveDistance;
		}
	}

	public enum TypeOfCoordinateY
	{
		Default = 0,
		UseRandomY = 1,
		GroundingY = 2,
	};

	public Vector3 CalcSpawnPos(Vector3 spawnerPos)
	{
		// XZの座標を算出する.
		var degree = UnityEngine.Random.Range(0.0f, 360.0f) * Mathf.Deg2Rad;
		var x = Mathf.Cos(degree);
		var z = Mathf.Sin(degree);
		// The distance is drawn between the inner and the outer radius, so points land in a ring
		// and the inner disc stays empty.
		var nolmalDistance = UnityEngine.Random.Range(noSpawnAreaRadius, areaRadius);
		var xzVector = new Vector3(x, 0.0f, z) * nolmalDistance;

		// Y座標を算出する.
		var heightY = 0.0f;

		// タイプに応じて分岐.
		var type = coodinateY;
		switch ( type ) {
			case TypeOfCoordinateY.Default: {	// デフォルト.
				break;
			}
			case TypeOfCoordinateY.UseRandomY: {	// 球の内側にY座標をランダムで配置する.
				// 並置( x, 0, z ) の比を求める.
				var normRatio = nolmalDistance / areaRadius;
				var rad = Mathf.Acos( normRatio );

				// ravidus と rad から、sinを利用して高さを求める.
				var maxHeight = Mathf.Sin( rad ) * areaRadius;
				heightY = UnityEngine.Random.Range( 0.0f, maxHeight );
				break;
			}
			case TypeOfCoordinateY.GroundingY: {	// Ground の上に配置する.
				int layer = LayerMask.NameToLayer( "Ground" );
				var layerMask = 1<<layer;
				
				RaycastHit rayHit;
				// The ray starts at the XZ point at this area's own height and reaches only 1 unit
				// down, so with no hit heightY stays 0. When spawnerPos is this area's position,
				// the returned y is the ground hit plus forceOffset.y.
				if ( Physics.Raycast( transform.position+xzVector, Vector3.down, out rayHit, 1.0f, layerMask, QueryTriggerInteraction.Ignore) ) {
					heightY = rayHit.point.y - spawnerPos.y;
				}
				break;
			}
		}

		// 戻り値を算出する.
		xzVector.y += heightY;
		return this.transform.position + xzVector + forceOffset;
	}

	public bool IsSpawnEnable()
	{
		if ( !isAreaActive ) {
			return false;
		}

		// スポーンできる状態か.
		bool isSpawnEnable = false;
		// A spawn needs an active area and a free slot under the cap. When spawnablePlayerDistance
		// is positive, the player must also be farther away than that distance.
		if (IsActiveAnimalMax() == false) {
			isSpawnEnable = true;

			// 距離チェック.
			if ( spawnablePlayerDistance > 0 ) {
				// プレイヤーと近すぎないか.
				var isNearPlayer = IsPlayerWithinDistance( spawnablePlayerDistance );
				if ( isNearPlayer ) {
					return false;
				}
			}
		}

		return isSpawnEnable;
	}

	public bool IsPlayerWithinArea()
	{
		return IsPlayerWithinDistance( areaActiveDistance );
	}

	public bool IsActiveAnimalMax()
	{
		return maxActiveAnimalCount <= this.activeAnimalCount;
	}

	private bool IsPlayerWithinDistance( float distance )
	{
		var player = PlayerController.ActiveInstance;
		if ( player == null ) {
			return false;
		}

		var playerPos = player.transform.position;
		// Squared lengths are compared, so a distance of 20 is checked against 400. With no active
		// player the result is false, and the spawn is then allowed.
		var diff = (playerPos - transform.position).sqrMagnitude;

		var distanceSq = distance*distance;

		return (diff <= distanceSq);
	}

	/// <summary>
	/// 確率テーブル構造体.
	/// </summary>
	[System.Serializable]
	public struct RarityProbability
	{
		public int rarity;
		public float probability;
	};
}

} // namespace BRIMELIN
