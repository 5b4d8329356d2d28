/*
 * Saved record linking one help tip reference to its displayed flag.
 */
namespace BRIMELIN
{
	[System.Serializable]
	public class HelpTipsConditionSavedata : Savedata
	{
		public SavedataObjectReference tips;
		public bool isDisplayed;
	}
}
