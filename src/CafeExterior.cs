using UnityEngine;

namespace BRIMELIN
{
	// カフェの改装モデルに関する情報
	[CreateAssetMenu(menuName = "BRIMELIN/CafeExterior")]
	public class CafeExterior : ScriptableObject
	{
		// 開始メイン進行度
		public int startProgress;
		// 外装のステージ番号
		public int exteriorStage;
		// 終了メイン進行度
		public int endProgress = int.MaxValue;

		// 改装モデルのアセットバンドル名
		public string assetBundleName = string.Empty;
		// 改装モデルのファイル名
		public string fileName = string.Empty;
	}
}
