/*
 * Asset type pointing to an A asset; together with A it forms a reference cycle.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName="BRIMELIN/AssetBundleTestScriptableObjectB")]
	public class AssetBundleTestScriptableObjectB : ScriptableObject
	{
		// 相互参照テスト
		public AssetBundleTestScriptableObjectA objectA;
	}
}
