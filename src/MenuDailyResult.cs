/*
 * Drives the end-of-day result page, which is made of visitor, work, staff, customer-voice,
 * reputation, shortage and collection views. InitResultView fills the static values and shows
 * reputation at its previous value. StartResultAnimation then plays the animated views in a fixed
 * order, each waiting for the one before. SkipAnimation stops that sequence and finishes every
 * animated view at once, and either path ends by reporting achievements and setting
 * IsAnimationFinished.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
	public class MenuDailyResult : MonoBehaviour
	{
		[SerializeField]
		private MenuVisitorStatus visitorView;
		[SerializeField]
		private MenuCafeWorksView cafeWorksView;
		[SerializeField]
		private MenuStaffWorksStatus staffWorksView;
		[SerializeField]
		private MenuCustomerVoiceStatus customerVoiceView;
		[SerializeField]
		private MenuCafeStatus cafeReputationView;
		[SerializeField]
		private MenuShortageFoodView shortageFoodsView;
		[SerializeField]
		private MenuCollectionStatus collectionView;

		private bool isAnimationFinished = false;
		private IEnumerator coroutine;

		public bool IsAnimationFinished
		{
			get { return isAnimationFinished; }
		}

		public CustomerVoiceEvaluation GetCustomerVoiceEvaluation()
		{
			return customerVoiceView.GetEvaluation();
		}

		public void InitResultView()
		{
			visitorView.SetYesterdaysVisitorCount();
			cafeWorksView.SetWorksCount();
			staffWorksView.SetStaffCondition(true);
			staffWorksView.SetUpAnimationObj(false);

			cafeReputationView.SetExterior();
			shortageFoodsView.SetShortageIcons();
			collectionView.SetDailyCollectionState();

			float reputation = SingletonMonoBehaviour<CafeReputation>.Instance.ReputationOld;
			// Starting from the old reputation lets the later animation move it to the current
			// value.
			cafeReputationView.SetCafeReputation(reputation);
		}

		public void StartResultAnimation()
		{
			coroutine = Animation();
			StartCoroutine(coroutine);
		}
		
		public void SkipAnimation()
		{
			if (isAnimationFinished) { return; }
			// Skipping before the animation has been started does nothing.
			if (coroutine == null) { return; }

			StopCoroutine(coroutine);
			coroutine = null;

			visitorView.SkipAnim();
			cafeWorksView.SkipAnim();
			staffWorksView.SkipAnim();
			customerVoiceView.SkipAnim();
			cafeReputationView.SkipAnim();
			UnlockAchievement();

			isAnimationFinished = true;
		}

		private IEnumerator Animation()
		{
			visitorView.StartAnim();
			cafeWorksView.StartAnim();
			// Visitors and works animate together, and the sequence waits for both.
			while (!visitorView.IsAnimationFinished() ||
				!cafeWorksView.IsAnimationFinished())
			{
				yield return null;
			}

			// Real-time waits keep running even when the time scale is zero.
			yield return new WaitForSecondsRealtime(0.4f);

			staffWorksView.StartAnim();
			while (!staffWorksView.IsAnimationFinished())
			{
				yield return null;
			}

			yield return new WaitForSecondsRealtime(0.8f);

			customerVoiceView.StartAnim();
			while (!customerVoiceView.IsAnimationFinished())
			{
				yield return null;
			}

			cafeReputationView.StartAnim();
			while (!cafeReputationView.IsAnimationFinished())
			{
				yield return null;
			}

			UnlockAchievement();
			isAnimationFinished = true;
		}

		private void UnlockAchievement()
		{
			// Both callers run this after the customer-voice view has finished or been skipped, so
			// its evaluation is already set.
			if (SingletonMonoBehaviour<AchievementUnlocker>.IsNullInstance) { return; }

			SingletonMonoBehaviour<AchievementUnlocker>.Instance.OnArriveCustomer();
			SingletonMonoBehaviour<AchievementUnlocker>.Instance.OnUpdateWorkCount();
			SingletonMonoBehaviour<AchievementUnlocker>.Instance.OnEvaluateCustomerVoice(GetCustomerVoiceEvaluation());
		}
	} // class MenuDailyResult
} // namespace BRIMELIN
