/*
 * Serializable list of per-staff condition records, nested in the whole-game savedata.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
    [System.Serializable]
	public class StaffConditionRepositorySavedata : Savedata
	{
		public List<StaffConditionSavedata> staffConditions;
	}
}
