/*
 * On Start, spawns the param's prefab at its position with identity rotation, or does nothing if
 * the param or its prefab is unset.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class AssetBundleTestSpawner : MonoBehaviour
	{
		public AssetBundleTestSpawnParam spawnParam;

		void Start()
		{
			if (spawnParam == null)
			{
				return;
			}
			if (spawnParam.prefab == null)
			{
				return;
			}
			GameObject.Instantiate (spawnParam.prefab, spawnParam.position, Quaternion.identity);
		}
	}
}
