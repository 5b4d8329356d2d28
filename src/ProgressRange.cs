namespace BRIMELIN
{
	/// <summary>
	/// A span of main quest progress: from overProgress (included) to underProgress (excluded).
	/// </summary>
	[System.Serializable]
	public class ProgressRange
	{
		public int overProgress;
		public int underProgress;

		public bool CheckWithin(int mainQuestProgress)
		{
			return this.overProgress <= mainQuestProgress && mainQuestProgress < this.underProgress;
		}
	}
}
