/*
 * Two-button view with one name label per side and a cursor that moves to the highlighted button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuCharaSelectView : MonoBehaviour
	{
		[SerializeField]	private MenuCursorController cursor = null;

		[SerializeField]	private ColorButton buttonLeft = null;
		[SerializeField]	private ColorButton buttonRight = null;

		[SerializeField]	private Text nameTextLeft = null;
		[SerializeField]	private Text nameTextRight = null;

		[SerializeField]
		private Color unselectColor = Color.white;

		public void SetText(string left, string right)
		{
			buttonLeft.SetText(left);
			buttonRight.SetText(right);
		}

		public void SetName(string left, string right)
		{
			nameTextLeft.text = left;
			nameTextRight.text = right;
		}

		/// <summary>
		/// Exactly one button is selected, and the cursor moves to its position.
		/// </summary>
		public void SetButton(bool isSelectLeft)
		{
			// 選択テクスチャの指定
			buttonLeft.Select(isSelectLeft);
			buttonRight.Select(!isSelectLeft);

			// カーソル位置の更新
			Vector3 pos = isSelectLeft ? buttonLeft.transform.position : buttonRight.transform.position;
			cursor.SetPos(pos, false);
		}

		/// <summary>
		/// Adds a MouseOverlapMenu to each button and registers the left one as index 1 and the
		/// right one as 0, so callers pass 1 to mean the left button.
		/// </summary>
		public void InitMouseOverlapMenu(MouseOverlapMenuCursorSelector selector)
		{
			MouseOverlapMenu menuLeft = buttonLeft.gameObject.AddComponent<MouseOverlapMenu>();
			MouseOverlapMenu menuRight = buttonRight.gameObject.AddComponent<MouseOverlapMenu>();

			selector.Resize(2);
			selector.Add(menuLeft, 1);
			selector.Add(menuRight, 0);
		}

		/// <summary>
		/// Stops any running tween on the image and sets its colour. It then tweens the local scale
		/// to 1.1 when selected, or back to 1.0, over 0.3 seconds.
		/// </summary>
		private void SelectAnimation(Image img, bool isSelect)
		{
			iTween.Stop(img.gameObject);
			float scale = isSelect ? 1.1f : 1.0f;
			Color color = isSelect ? Color.white : unselectColor;
			float time = 0.3f;

			img.color = color;
			iTween.ScaleTo(img.gameObject, iTween.Hash("x", scale, "y", scale, "time", time, "isLocal", true));
		}
	}
}
