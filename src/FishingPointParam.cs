using UnityEngine;

namespace BRIMELIN
{
	///<summary> 釣りポイントのパラメータ </summary>
	public class FishingPointParam : MonoBehaviour
	{
		/// <summary> 位置表示球体サイズ </summary>
		[SerializeField]
		private float sphereSize = 0.03f;

		/// <summary> 浮きの位置 </summary>
		[SerializeField]
		private Vector3 floatPosition = Vector3.zero;

		/// <summary> 魚の位置 </summary>
		[SerializeField]
		private Vector3 fishPosition = Vector3.zero;

		/// <summary> チャンスタイム発生を検討する時間（固定）</summary>
		[SerializeField, Range(0, 60)]
		private int chanceGameMinutes = 2;

		/// <summary> チャンスタイムになる確率 </summary>
		[SerializeField, Range(0, 100)]
		private int chanceRate = 75;

		/// <summary> 浮きの位置 </summary>
		public Vector3 FloatPosition { get { return floatPosition; } }

		/// <summary> 魚の位置 </summary>
		public Vector3 FishPosition { get { return fishPosition; } }

		/// <summary> チャンスタイム発生を検討する時間 </summary>
		public int ChanceGameMinutes { get { return chanceGameMinutes; } }

		/// <summary> チャンスタイムになる確率 </summary>
		public int ChanceRate { get { return chanceRate; } }

		///<summary> 開始時の処理 </summary>
		private void Start()
		{
		}

		///<summary> Transformの場所を表すデバッグ描画 </summary>
		private void OnDrawGizmos()
		{
			// デバッグ描画に利用するデータ郡
			Vector3[] gizmoPositionDatas =
			{
				Vector3.zero , // Bind位置
				floatPosition, // 浮きの位置
				fishPosition,  // 魚の位置
			};

			// 以前の色を記録
			var oldColor = Gizmos.color;

			// gizmo用の色に設定
			Gizmos.color = Color.green;

			// 全表示位置に対してのデバッグ表示
			foreach (var gizmoPosition in gizmoPositionDatas)
			{
				// transform表示
				Gizmos.DrawSphere(transform.TransformPoint(gizmoPosition), sphereSize);
			}

			// 設定色を元に戻す
			Gizmos.color = oldColor;
		}
	}
}
