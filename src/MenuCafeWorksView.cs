/*
 * Groups three work counters for today, yesterday and best, with a trend icon and a new-record
 * marker. Yesterday and best are written at once. Today counts up, and SetIcon runs as its finish
 * callback whether the count ends normally or is skipped.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class MenuCafeWorksView : MonoBehaviour, IMenuAnimator
	{
		[SerializeField]
		private MenuCafeWorksCounter todaysWorksCounter;
		[SerializeField]
		private MenuCafeWorksCounter yesterdaysWorksCounter;
		[SerializeField]
		private MenuCafeWorksCounter bestWorksCounter;
		[SerializeField]
		private GameObject newRecordIcon;
		[SerializeField]
		private MenuSpriteSetter spriteSetter;

		public void SetWorksCount()
		{
			yesterdaysWorksCounter.SetYesterdaysCount();
			bestWorksCounter.SetBestCount();
		}
		
		public void SetIcon()
		{
			bool isNewRecord = SingletonMonoBehaviour<CafeWorksRepository>.Instance.IsNewRecord();
			newRecordIcon.SetActive(isNewRecord);

			int yesterdayTotal = SingletonMonoBehaviour<CafeWorksRepository>.Instance.YesterdaysTotalCount;
			int current = SingletonMonoBehaviour<CafeWorksRepository>.Instance.TodaysTotalCount;

			// Index 0 means today beats yesterday, 1 means equal and 2 means lower; e.g. yesterday
			// 12 and today 9 give 2.
			int spriteIndex = 0;
			if (yesterdayTotal == current)
			{
				spriteIndex = 1;
			}
			if (yesterdayTotal > current)
			{
				spriteIndex = 2;
			}

			spriteSetter.SetSprite(spriteIndex);
		}

		public void StartAnim()
		{
			todaysWorksCounter.AddCallback(SetIcon);
			todaysWorksCounter.StartTodaysCountUp();
		}

		public void SkipAnim()
		{
			if (IsAnimationFinished()) { return; }

			todaysWorksCounter.AddCallback(SetIcon);
			// SkipCount fires the pending callbacks itself, so the icon is also set on skip.
			todaysWorksCounter.SkipCount();
		}
		
		public bool IsAnimationFinished()
		{
			return todaysWorksCounter.IsCountFinished();
		}
	} // class MenuCafeWorksView
} // namespace BRIMELIN
