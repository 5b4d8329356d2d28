/*
 * Inventory entry holding only a dragon manure count.
 */
using System;
namespace BRIMELIN
{
	[Serializable]
	public class ItemDataDragonManureSavedata : Savedata
	{
		public int count;
	}
}
