/*
 * Shows a value as a row of point images, or a text in their place. SetEnable hides everything,
 * and SetPoint and SetUnvalueText both start from that hidden state and then show only what they
 * need. PointUIs lets the rank setters choose sprites before calling SetPoint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN {
	public class MenuPointSetter : MonoBehaviour {
		[SerializeField]
		private UnityEngine.UI.Text unvalueText;
		[SerializeField]
		private RectTransform parent;
		[SerializeField]
		private Image pointUIBack;
		[SerializeField]
		private Image[] pointUIs;
		[SerializeField]
		private int pointRangeMax = 5;
		[SerializeField]
		private Vector3 interval = new Vector3(0, 0, 0);

		[SerializeField]
		private bool isAutoAdjust = true;


		public Image[] PointUIs { get { return pointUIs; } }
		public int PointRangeMax { get { return pointRangeMax; } }

		/// <summary>
		/// ポイント設定
		/// </summary>
		/// <param name="point"></param>
		public void SetPoint(int point) {

			// 設定初期化
			SetEnable(false);

			if (pointUIBack) {
				pointUIBack.enabled = true;
			}

			// The count is clamped to 0..pointRangeMax. If there are fewer images than that, the
			// row stays hidden and only the back image is shown.
			int length = Mathf.Clamp(point,0,pointRangeMax);
			if(pointUIs.Length < length) {
				return;
			}

			for (int i = 0; i < length; ++i) {
				var image = pointUIs[i];
				image.enabled = true;
				if (isAutoAdjust) {
					var pos = image.rectTransform.localPosition;
					// With auto adjust on, image i is placed at the parent position plus i
					// intervals. An interval of (30,0,0) puts image 2 at parent + (60,0,0).
					pos = parent.localPosition + interval * i;
					image.rectTransform.localPosition = pos;
				}
			}
		}

		public void CenteringX(int point) {
			// Moves this object left by half the row width so the row centers on x = 0. For
			// example, 5 points with interval.x 30 give x = -60.
			float offsetX = (point - 1) * interval.x / 2;
			Vector3 pos = this.transform.localPosition;
			pos.x = -offsetX;
			this.transform.localPosition = pos;
		}


		public void SetUnvalueText(string text) {
			if (!unvalueText) {
				return;
			}

			// 設定初期化
			SetEnable(false);
			unvalueText.enabled = true;
			unvalueText.text = text;
		}

		public void SetEnable(bool isEnable) {
			for (int i = 0; i < pointUIs.Length; ++i) {
				pointUIs[i].enabled = isEnable;
			}
			if (unvalueText) {
				unvalueText.enabled = isEnable;
			}
			if (pointUIBack) {
				pointUIBack.enabled = isEnable;
			}
		}
	}
}
