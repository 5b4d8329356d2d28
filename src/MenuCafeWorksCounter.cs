/*
 * Shows order, serve and clean counts plus an optional total, each in a MenuTextCountUp. The Set
 * methods load counts from CafeWorksStatus or CafeWorksRepository into shared fields and write
 * them straight to text. StartTodaysCountUp instead runs a coroutine that counts the three parts
 * up from zero, then the total, and then fires the callbacks added through AddCallback. SkipCount
 * stops that coroutine, jumps every counter to its end and fires the callbacks itself.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuCafeWorksCounter : MonoBehaviour
	{
		[SerializeField]
		private MenuTextCountUp orderCounter;
		[SerializeField]
		private MenuTextCountUp serveCounter;
		[SerializeField]
		private MenuTextCountUp cleanCounter;
		[SerializeField]
		private MenuTextCountUp totalCounter;

		private static readonly int CountUpMargin = 30;
		private static readonly string CountFormat = "{0}";

		private Action OnAnimationFinished;
		private int order = 0;
		private int serve = 0;
		private int clean = 0;
		private int total = 0;
		private IEnumerator countUpCoroutine;

		public void SetCafeWorksCount()
		{
			order = SingletonMonoBehaviour<CafeWorksStatus>.Instance.PlayerOrderCount;
			serve = SingletonMonoBehaviour<CafeWorksStatus>.Instance.PlayerServeCount;
			clean = SingletonMonoBehaviour<CafeWorksStatus>.Instance.PlayerCleanCount;
			// Here the total is the sum of the three parts, whereas the repository-based methods
			// read a stored total.
			total = order + serve + clean;

			SetCounter();
		}

		public void StartTodaysCountUp()
		{
			order = SingletonMonoBehaviour<CafeWorksRepository>.Instance.TodaysOrderCount;
			serve = SingletonMonoBehaviour<CafeWorksRepository>.Instance.TodaysServeCount;
			clean = SingletonMonoBehaviour<CafeWorksRepository>.Instance.TodaysCleanCount;
			total = SingletonMonoBehaviour<CafeWorksRepository>.Instance.TodaysTotalCount;

			// The coroutine is kept so SkipCount can stop it.
			countUpCoroutine = StartCountUp();
			StartCoroutine(countUpCoroutine);
		}

		public void SetYesterdaysCount()
		{
			order = SingletonMonoBehaviour<CafeWorksRepository>.Instance.YesterdaysOrderCount;
			serve = SingletonMonoBehaviour<CafeWorksRepository>.Instance.YesterdaysServeCount;
			clean = SingletonMonoBehaviour<CafeWorksRepository>.Instance.YesterdaysCleanCount;
			total = SingletonMonoBehaviour<CafeWorksRepository>.Instance.YesterdaysTotalCount;

			SetCounter();
		}

		public void SetBestCount()
		{
			order = SingletonMonoBehaviour<CafeWorksRepository>.Instance.BestOrderCount;
			serve = SingletonMonoBehaviour<CafeWorksRepository>.Instance.BestServeCount;
			clean = SingletonMonoBehaviour<CafeWorksRepository>.Instance.BestCleanCount;
			total = SingletonMonoBehaviour<CafeWorksRepository>.Instance.BestTotalCount;

			SetCounter();
		}

		public void SetCounter()
		{
			orderCounter.CountUpText.text = string.Format(CountFormat, order);
			serveCounter.CountUpText.text = string.Format(CountFormat, serve);
			cleanCounter.CountUpText.text = string.Format(CountFormat, clean);
			// totalCounter is optional, and views without a total field leave it unassigned.
			if (totalCounter != null)
			{
				totalCounter.CountUpText.text = string.Format(CountFormat, total);
			}
		}

		public bool IsCountFinished()
		{
			if (!orderCounter.IsFinished) { return false; }
			if (!serveCounter.IsFinished) { return false; }
			if (!cleanCounter.IsFinished) { return false; }
			if (totalCounter != null)
			{
				if (!totalCounter.IsFinished) { return false; }
			}

			return true;
		}

		public void SkipCount()
		{
			if (countUpCoroutine != null)
			{
				StopCoroutine(countUpCoroutine);
				countUpCoroutine = null;
			}
			orderCounter.SkipCountUp();
			serveCounter.SkipCountUp();
			cleanCounter.SkipCountUp();
			if (totalCounter != null)
			{
				totalCounter.SkipCountUp();
			}

			// The callbacks are fired here because the stopped coroutine never reaches its own
			// FinishCountUp.
			FinishCountUp();
		}

		public void AddCallback(Action callback)
		{
			// Callbacks accumulate until the next FinishCountUp invokes them and clears them.
			OnAnimationFinished += callback;
		}

		private void FinishCountUp()
		{
			if (OnAnimationFinished != null)
			{
				OnAnimationFinished();
				// Clearing after the call means each added callback runs at most once.
				OnAnimationFinished = null;
			}
		}

		private IEnumerator StartCountUp()
		{
			orderCounter.StartCountUp(0, order, CountUpMargin);
			serveCounter.StartCountUp(0, serve, CountUpMargin);
			cleanCounter.StartCountUp(0, clean, CountUpMargin);

			// The total starts only after all three part counters finish, so it counts up last.
			while (!orderCounter.IsFinished ||
					!serveCounter.IsFinished ||
					!cleanCounter.IsFinished)
			{
				yield return null;
			}

			if (totalCounter != null)
			{
				totalCounter.StartCountUp(0, total, CountUpMargin);
			}

			// With no total counter this loop is skipped, and the callbacks fire right after the
			// parts finish.
			while (totalCounter != null && !totalCounter.IsFinished)
			{
				yield return null;
			}

			FinishCountUp();
		}
	} // class MenuCafeWorksCounter
} // namespace BRIMELIN
