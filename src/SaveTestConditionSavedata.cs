/*
 * Save records for the save test: one per test condition, gathered in a list by the repository
 * savedata.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
	[System.Serializable]
	public class SaveTestConditionSavedata : Savedata
	{
		public SavedataObjectReference testData;
		public int intMember;
	}

	[System.Serializable]
	public class SaveTestConditionRepositorySavedata : Savedata
	{
		public List<SaveTestConditionSavedata> list;
	}
}
