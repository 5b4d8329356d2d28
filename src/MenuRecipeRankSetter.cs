/*
 * Shows a recipe rank as stars on the shared point setter. It uses either a plain count or two
 * rank units per star, with a half star for an odd remainder.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN {
	public class MenuRecipeRankSetter : MonoBehaviour {
		[SerializeField]
		private MenuPointSetter pointSetter;

		[SerializeField]
		private Sprite starIcon;
		[SerializeField]
		private Sprite starHalfIcon;

		public void SetRecipeRank(int baseRank, int addValue,int foodBonus,bool isBaseRecipe = false) {
			if (isBaseRecipe) {
				// A base recipe uses baseRank directly as the image count and leaves the sprites
				// as they are.
				pointSetter.SetPoint(baseRank);
			} else {
				SetDetailRank(baseRank,addValue,foodBonus);
			}
		}

		private void SetDetailRank(int baseRank,int addValue,int foodBonus) {
			Image[] pointUIs = pointSetter.PointUIs;

			// The total is split into whole stars plus an optional half star. A total of 7 gives 3
			// full stars and a half star at index 3, so 4 images are shown.
			int length = baseRank + addValue + foodBonus;
			int starIconCount = length / 2;
			int hasHalfIcon = length % 2;
			int i = 0;

			for (; i < starIconCount; i++) {
				pointUIs[i].sprite = starIcon;
			}

			int pointLength = starIconCount;
			if (hasHalfIcon != 0) {
				pointUIs[starIconCount].sprite = starHalfIcon;
				pointLength++;
			}

			pointSetter.SetPoint(pointLength);
		}
	}
}
