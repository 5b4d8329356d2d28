using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName="BRIMELIN/AssetBundleTestSpawnParam")]
	public class AssetBundleTestSpawnParam : ScriptableObject
	{
		/// <summary>
		/// 配置プレハブ
		/// </summary>
		public GameObject prefab;

		/// <summary>
		/// ポジション
		/// </summary>
		public Vector3 position;
	}
}
