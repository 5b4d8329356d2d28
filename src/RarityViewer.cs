using UnityEngine;

namespace BRIMELIN {
	/// <summary>
	/// レアリティを免許皆伝のように星をまといつかせる
	/// </summary>
	public class RarityViewer : MonoBehaviour {
		/// <summary>星のプレハブ</summary>
		[SerializeField]
		GameObject starPrefab;
		/// <summary>スケール</summary>
		[SerializeField]
		float scale = 1.0f;
		/// <summary>間隔</summary>
		[SerializeField]
		float interval = 0.6f;

		/// <summary>
		/// レアリティの応じて星を設定する
		/// </summary>
		/// <param name="rarity">レアリティ</param>
		public void SetRarity (int rarity) {
		}
	}
}
