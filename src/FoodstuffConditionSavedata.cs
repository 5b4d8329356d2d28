/*
 * Saved state of one produced foodstuff: its pick-up count and whether it was obtained.
 */
namespace BRIMELIN
{
	[System.Serializable]
	public class FoodstuffConditionSavedata : Savedata
	{
		public ProducedFoodstuffSavedata producedFoodstuff;
		public int pickUpCount;
		public bool obtained;
	}
}
