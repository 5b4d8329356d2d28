/*
 * Saved help tip state as two lists of tip records: all tip conditions and the displayed tips.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
	[System.Serializable]
	public class HelpTipsConditionRepositorySavedata : Savedata
	{
		public List<HelpTipsConditionSavedata> tipsConditions;
		public List<HelpTipsConditionSavedata> displayedTips;
	}
}
