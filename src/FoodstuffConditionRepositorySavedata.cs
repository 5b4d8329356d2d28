/*
 * Serializable list of per-foodstuff condition records, nested in the whole-game savedata.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
	[System.Serializable]
	public class FoodstuffConditionRepositorySavedata : Savedata
	{
		public List<FoodstuffConditionSavedata> foodstuffConditions;
	}
}
