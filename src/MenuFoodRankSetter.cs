/*
 * Shows a food rank as a row of icons on the shared point setter. The first baseRank images get
 * the base sprite and the next addValue images get the bonus sprite, and then SetPoint reveals
 * that many images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN {
	public class MenuFoodRankSetter : MonoBehaviour {
		[SerializeField]
		private MenuPointSetter pointSetter;

		[SerializeField]
		private Sprite baseRankIcon;
		[SerializeField]
		private Sprite addValueIcon;

		public void SetFoodRank(int baseRank, int addValue, bool isCentering = false) {
			Image[] pointUIs = pointSetter.PointUIs;

			int length = baseRank + addValue;
			for (int i = 0; i < length; i++) {
				// Sprites are assigned before SetPoint, so the images it reveals already show the
				// right icon. For example, baseRank 2 and addValue 1 give base, base, bonus.
				Sprite useSprite = (i >= baseRank) ? addValueIcon : baseRankIcon;
				pointUIs[i].sprite = useSprite;
			}

			pointSetter.SetPoint(length);

			if (isCentering) {
				// Centering uses the unclamped total, while SetPoint clamps it to pointRangeMax.
				pointSetter.CenteringX(length);
			}
		}
	}
}
