/*
 * Saved staff state: the staff reference, experience points, trouble flag, added fail and trouble
 * rise rates, an added time and a list of operation history references.
 */
using System;
using System.Collections.Generic;

namespace BRIMELIN
{
	[Serializable]
	public class StaffConditionSavedata : Savedata
	{
		public SavedataObjectReference staff;
		public int experiencePoint;
		public bool trouble;
		public float addFailRate;
		public float addTrobuleRiseRate;
		public long addTime;
		public List<SavedataObjectReference> operationHistory;
	}
}
