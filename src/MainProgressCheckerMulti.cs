namespace BRIMELIN
{
	/// <summary>
	/// Tests the main quest progress against the spans of a ProgressRangeHolder.
	/// </summary>
	public static class MainProgressCheckerMulti
	{
		/// <summary>
		/// True when the progress lies in any span of the holder; an object without a holder is not limited (true).
		/// </summary>
		public static bool CheckWithin(ProgressRangeHolder holder)
		{
			if (holder == null)
			{
				return true;
			}
			if (holder.ranges == null)
			{
				return false;
			}
			int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;
			foreach (var range in holder.ranges)
			{
				if (range != null && range.CheckWithin(progress))
				{
					return true;
				}
			}
			return false;
		}
	}
}
