/*
 * Serialized tuning for a breakable obstacle: movement offsets, spawn point, model and break
 * effect prefabs, and durability. These values are exposed read-only, and nothing shown here
 * changes them.
 */
namespace BRIMELIN
{
	using UnityEngine;

	public class AttackObjectParam : MonoBehaviour
	{
		[SerializeField]
		private float moveForward = 0f;
		[SerializeField]
		private float moveDown = 0f;
		[SerializeField]
		private FieldObstacleSpawnPoint spawnPoint;
		[SerializeField]
		private GameObject modelPrefab = null;
		[SerializeField]
		private GameObject breakEffectPrefab = null;
		[SerializeField]
		private float durability = 40;

		public float Durability
		{
			get
			{
				return this.durability;
			}
		}

		public float MoveForward
		{
			get
			{
				return this.moveForward;
			}
		}

		public float MoveDown
		{
			get
			{
				return this.moveDown;
			}
		}

		public FieldObstacleSpawnPoint SpawnPoint
		{
			get
			{
				return this.spawnPoint;
			}
		}

		public GameObject ModelPrefab
		{
			get
			{
				return this.modelPrefab;
			}
		}

		public GameObject BreakEffectPrefab
		{
			get
			{
				return this.breakEffectPrefab;
			}
		}
	}
}
