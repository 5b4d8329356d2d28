/*
 * Top-level foodstuff category asset carrying a normal icon and a flame icon.
 */
using UnityEngine;
namespace BRIMELIN {
	[CreateAssetMenu(menuName = "BRIMELIN/Data/FoodstuffCategoryFirst")]
	public class FoodstuffCategoryFirst : ImportableObjectBase {
		[SpritePreview(64, 64)]
		public Sprite icon;
		[SpritePreview(64, 64)]
		public Sprite flameIcon;
	}
}
