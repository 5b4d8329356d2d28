/*
 * Holds an inspector-set spawn point and generation object for a field food item, exposing both
 * read-only.
 */
using UnityEngine;

namespace BRIMELIN
{
	///<summary> フィールド上の食材のパラメータ </summary>
	public class FieldDropItemParam : MonoBehaviour
	{
		/// <summary>
		/// 食材の生成地点
		/// </summary>
		[SerializeField]
		private FieldDropItemSpawnPoint spawnPoint = null;

		/// <summary>
		/// 食材生成オブジェクト
		/// </summary>
		[SerializeField]
		private GameObject generateObject = null;

		public FieldDropItemSpawnPoint SpawnPoint { get { return spawnPoint; } }

		public GameObject GenerateObject { get { return generateObject; } }


	}
}
