/*
 * Save section for ItemInventory: the player's foodstuff list, the stock foodstuff list, the
 * latest dishes and one dragon-manure entry.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
	[System.Serializable]
	public class ItemInventorySavedata : Savedata
	{
		public List<ItemDataFoodstuffSavedata> playerFoodstuffList;
		public List<ItemDataFoodstuffSavedata> stockFoodstuffList;
		public List<ItemDataDishSavedata> latestDishList;
		public ItemDataDragonManureSavedata dragonManure;
	}
}
