/*
 * Holds one food slot's replacement key, food image and frame image behind read-only properties.
 * FoodInit only replaces the food image's sprite with the icon passed in.
 */
namespace BRIMELIN
{
	using UnityEngine;
	using UnityEngine.UI;

	public class FoodStruct : MonoBehaviour
	{
		[SerializeField]
		private RecipeItemInfo.FoodReplacement replacement;

		[SerializeField]
		private Image foodImage;

		[SerializeField]
		private Image foodFlame;

		public RecipeItemInfo.FoodReplacement Replacement
		{
			get
			{
				return this.replacement;
			}
		}

		public Image FoodImage
		{
			get
			{
				return this.foodImage;
			}
		}

		public Image FoodFlame
		{
			get
			{
				return this.foodFlame;
			}
		}

		public void FoodInit(Sprite foodFreeIcon)
		{
			this.foodImage.sprite = foodFreeIcon;
		}
	}
}
