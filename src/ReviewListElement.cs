/*
 * Holds one review row's UI references, exposed read-only for the list that fills them. It also
 * has a zoom that scales scaleParent to zoomRate when selected and back to 1 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class ReviewListElement : MonoBehaviour
	{
		[SerializeField]
		private Image charaImage;

		[SerializeField]
		private Image dishImage;

		[SerializeField]
		private Text charaName;

		[SerializeField]
		private Text comment;

		[SerializeField]
		private Text orderDay;

		[SerializeField]
		private RectTransform cursorParent;

		[SerializeField]
		private MenuPointSetter pointSetter;

		[SerializeField]
		private GameObject scaleParent;

		[SerializeField]
		private float zoomRate = 1.16f;

		public Image CharaImage => charaImage;

		public Image DishImage => dishImage;

		public Text CharaName => charaName;

		public Text Comment => comment;

		public Text OrderDay => orderDay;

		public MenuPointSetter PointSetter => pointSetter;

		public RectTransform CursorParent => cursorParent;

		/// <summary>
		/// Stops tweens on this object, then scales scaleParent's local x and y over 0.4 s.
		/// ignoretimescale follows PauseManager.IsPaused, so the tween still plays while the game
		/// is paused.
		/// </summary>
		public void Zoom(bool isZoom)
		{
			float num = ((!isZoom) ? 1f : zoomRate);
			float time = 0.4f;
			iTween.Stop(base.gameObject);
			iTween.ScaleTo(scaleParent, iTween.Hash("x", num, "y", num, "time", time, "islocal", true, "ignoretimescale", PauseManager.IsPaused));
		}
	}
}
