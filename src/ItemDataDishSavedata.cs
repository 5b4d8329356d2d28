/*
 * Inventory entry pairing a saved dish with a count.
 */
namespace BRIMELIN
{
	[System.Serializable]
	public class ItemDataDishSavedata : Savedata
	{
		public DishSavedata dish;
		public int count;
	}
}
