/*
 * Shows or hides the arrow and button images together, and moves this object horizontally in its
 * parent's space.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuArrowCursor : MonoBehaviour
	{
		[SerializeField]
		private Image arrow;
		[SerializeField]
		private Image button;
		
		public void SetArrowEnable(bool isEnable)
		{
			arrow.gameObject.SetActive(isEnable);
			button.gameObject.SetActive(isEnable);
		}

		public void SetLocalPosX(float posX)
		{
			// localPosition returns a copy, so the edited x only takes effect when the whole
			// vector is written back.
			var posTemp = this.transform.localPosition;
			posTemp.x = posX;

			this.transform.localPosition = posTemp;
		}
	} // class MenuArrowCursor
} // namespace BRIMELIN
