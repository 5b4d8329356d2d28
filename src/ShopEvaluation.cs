/*
 * Shows one evaluation icon for a given evaluation. Null and the first entry of evaluationList
 * show nothing. Any later entry shows its own icon, placed offsetX further right for each step
 * past index 1. For example, index 3 with the default 40 sits at the parent's x + 80.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN {
	/// <summary>
	/// ドーナツ評価を表示するスクリプト
	/// </summary>
	public class ShopEvaluation : MonoBehaviour {

		/// <summary>
		/// 評価アイコンの描画領域の親RectTransform
		/// </summary>
		[SerializeField]
		RectTransform parent;

		[SerializeField]
		Image image;

		/// <summary>
		/// 評価のリスト
		/// </summary>
		[SerializeField]
		EvaluationList evaluationList;

		/// <summary>
		/// 評価アイコンのオフセット
		/// </summary>
		[SerializeField]
		float offsetX = 40f;

		/// <summary>
		/// 評価の設定
		/// </summary>
		/// <param name="evaluation"></param>
		public void SetEvaluation(Evaluation evaluation) {
			// Hidden first, so an evaluation not found in the list also leaves the icon hidden.
			image.enabled = false;

			if (evaluation == null ||
				evaluation == evaluationList.list[0]) {
				return;
			}


			for (int i = 1; i < evaluationList.list.Count; i++) {
				if (evaluation == evaluationList.list[i]) {
					image.enabled = true;
					image.sprite = evaluation.icon;

					Vector3 position = image.rectTransform.localPosition;
					position.x = parent.localPosition.x + (offsetX * (i - 1));
					image.rectTransform.localPosition = position;

					break;
				}
			}
		}
	}
}
