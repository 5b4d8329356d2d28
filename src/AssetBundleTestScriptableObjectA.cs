/*
 * Asset type pointing to a B asset; together with B it forms a reference cycle.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName="BRIMELIN/AssetBundleTestScriptableObjectA")]
	public class AssetBundleTestScriptableObjectA : ScriptableObject
	{
		// 相互参照テスト
		public AssetBundleTestScriptableObjectB objectB;
	}
}
