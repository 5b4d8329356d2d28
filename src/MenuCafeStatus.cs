/*
 * Draws the cafe's exterior picture and its reputation display. Reputation goes to a
 * CafeReputationGaugeFilter when one is assigned; otherwise it goes to a plain HealthGauge whose
 * maximum depends on quest progress. As an IMenuAnimator, starting or skipping replays the move
 * from the old reputation to the current one through the filter, either animated or at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuCafeStatus : MonoBehaviour, IMenuAnimator
	{
		[SerializeField]
		private CafeReputationGaugeFilter reputationFilter;
		[SerializeField]
		private Image cafeExterior;
		[SerializeField]
		private Sprite[] exteriorSprites;
		[SerializeField]
		private HealthGauge reputationGauge;

		public HealthGauge Gauge
		{
			get { return reputationGauge; }
		}

		public void SetExterior()
		{
			var exteriorStatus = SingletonMonoBehaviour<CafeExteriorSpawner>.Instance.CurrentCafeExterior();
			// exteriorStage counts from 1, so stage 1 selects exteriorSprites[0].
			var exteriorStage = exteriorStatus.exteriorStage - 1;
			cafeExterior.sprite = exteriorSprites[exteriorStage];
		}

		public void SetCafeReputation(float reputation)
		{
			if (reputationFilter != null)
			{
				reputationFilter.SetNormalizedReputation(reputation);
				reputationFilter.SetEventIcon();

				return;
			}

			// Only reached without a filter, where the gauge maximum is the standard reputation
			// for the current main-quest task progress.
			int questProgress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.MainQuestCurrentTaskProgress;
			var standard = SingletonMonoBehaviour<CafeEvaluator>.Instance.GetStandardReputation(questProgress);
			float maxReputation = standard.maxReputation;
			reputationGauge.UpdateGauge(reputation, maxReputation);
		}

		public void StartAnim()
		{
			SetGauge(true);
		}

		public void SkipAnim()
		{
			if (IsAnimationFinished()) { return; }

			SetGauge(false);
		}

		public bool IsAnimationFinished()
		{
			return reputationFilter.IsAnimationFinished;
		}

		private void SetGauge(bool isAnimation)
		{
			float old = SingletonMonoBehaviour<CafeReputation>.Instance.ReputationOld;
			float current = SingletonMonoBehaviour<CafeReputation>.Instance.Reputation;

			reputationFilter.SetNormalizedReputationForResult(old, current, isAnimation);
			reputationFilter.SetEventIcon();
		}
	} // class MenuCafeStatus
} // namespace BRIMELIN
