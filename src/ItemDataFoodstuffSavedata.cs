/*
 * Inventory entry pairing a produced foodstuff with a count.
 */
namespace BRIMELIN
{
	[System.Serializable]
	public class ItemDataFoodstuffSavedata : Savedata
	{
		public ProducedFoodstuffSavedata producedFoodstuff;
		public int count;
	}
}
