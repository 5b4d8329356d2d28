/*
 * Converts raw reputation values into positions on a 0–100 gauge and drives a HealthGauge and a
 * marker icon from them. GetNormalizedReputation is shared by all three public entry points. It
 * clamps the value to bounds fetched from CafeEvaluator, then gives each stretch between quest
 * milestones an equal slice of the gauge. SetNormalizedReputationForResult can also play a meter
 * sound while the gauge rises; a coroutine stops it after a realtime delay. SetEventIcon places
 * the icon at the normalized position of the next main-quest task that carries a positive
 * reputation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN {

	public class CafeReputationGaugeFilter : MonoBehaviour {
		private static readonly float NormalizedGaugeMin = 0f;

		private static readonly float NormalizedGaugeMax = 100f;
		private static readonly string MeterSE = "UIResultMeter";

		/// <summary>
		/// The sound lasts MaxPlayTimeSE times the normalized rise divided by FullTimePointSE,
		/// capped at 1. A rise from 20 to 21 gives 0.5 s, and any rise of 2 or more gives the full
		/// 1 s.
		/// </summary>
		private static readonly float MaxPlayTimeSE = 1f;
		private static readonly float FullTimePointSE = 2f;

		private static readonly float ProgressMin = 0f;
		/// <summary>
		/// ProgressMin and ProgressMax are only passed to GetStandardReputation, to fetch the lower
		/// and upper reputation bounds used for clamping.
		/// </summary>
		private static readonly float ProgressMax = 80000f;

		[SerializeField]
		private MenuProgressInfoList progressList;

		[SerializeField]
		private HealthGauge gauge;

		[SerializeField]
		private Image eventIcon;

		public bool IsAnimationFinished {
			get {
				return gauge.IsAnimationFinished;
			}
		}

		/// <summary>
		/// ゲージの増減アニメーションを開始する
		/// </summary>
		/// <param name="oldReputation">以前の評価度</param>
		/// <param name="reputation">新しい評価度</param>
		/// <param name="isAnimation">アニメーションするか</param>
		public void SetNormalizedReputationForResult( float oldReputation, float reputation, bool isAnimation )
		{
			float startValue = GetNormalizedReputation ( oldReputation );
			float endValue = GetNormalizedReputation ( reputation );

			// Equal start and end values count as extending.
			bool isExtend = startValue <= endValue;
			float normalizedReputationDelta = (endValue - startValue) / FullTimePointSE;
			float playTimeSE = 0;
			// Only a rise plays the sound. A fall or no change leaves playTimeSE at 0, so the
			// gauge animation is also given zero duration.
			if (normalizedReputationDelta > 0) {
				normalizedReputationDelta = Mathf.Min (normalizedReputationDelta, 1);
				playTimeSE = MaxPlayTimeSE * normalizedReputationDelta;
				StartCoroutine (PlayGaugeSE (playTimeSE));
			}

            // The skip path jumps straight to endValue; any sound already started still plays for
            // its computed time.
            if ( isAnimation )
                gauge.StartGaugeAnim(NormalizedGaugeMax, startValue, endValue, playTimeSE, isExtend);
            else
                gauge.SkipGaugeAnim( endValue, NormalizedGaugeMax );
		}

		public void SetNormalizedReputation( float reputation )
		{
			float normalizedReputation = GetNormalizedReputation ( reputation );
			gauge.UpdateGauge ( normalizedReputation, NormalizedGaugeMax, false );
		}

		public void SetEventIcon() {
			int mainProgress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;
			// The main progress is compared against each task's progress threshold to find the
			// next upcoming reputation event; none left hides the icon.
			QuestTask nextEvent = GetNextReputationEvent ( mainProgress );
			if (nextEvent == null) {
				eventIcon.gameObject.SetActive (false);
				return;
			}

			eventIcon.gameObject.SetActive (true);

			float reputation = nextEvent.reputation;
			float normalizedReputation = GetNormalizedReputation ( reputation );

			Vector3 position = gauge.transform.localPosition;
			float gaugeSizeX = gauge.GaugeUI.rectTransform.sizeDelta.x;
			// The gauge edges are taken as its local x plus or minus half its width, and the
			// icon's local x is set in those same units.
			float gaugeMinX = position.x - gaugeSizeX * 0.5f;
			float gaugeMaxX = position.x + gaugeSizeX * 0.5f;

			// This is a 0–1 fraction across the gauge; for example, a normalized value of 50 gives
			// 0.5, and the icon lands midway between the edges.
			float iconRatio = (normalizedReputation - NormalizedGaugeMin) / (NormalizedGaugeMax - NormalizedGaugeMin);
			float iconToLocalX = Mathf.Lerp (gaugeMinX, gaugeMaxX, iconRatio);
			Vector3 iconPosition = eventIcon.transform.localPosition;
			iconPosition.x = iconToLocalX;
			eventIcon.transform.localPosition = iconPosition;
		}

		/// <summary>
		/// Returns 0–100. With milestones at 100, 200 and 400 and bounds 0..800, there are four
		/// slices of 25. A reputation of 300 falls in 200..400, so segment is 2 and the ratio is
		/// 0.5, giving 50 + 12.5 = 62.5. list[0] is read unconditionally, so the progress list
		/// needs at least one entry.
		/// </summary>
		private float GetNormalizedReputation( float reputation )
		{
			List<MenuProgressInfo> list = progressList.ProgressList;

			// 最大値と最小値を決定
			float min = SingletonMonoBehaviour<CafeEvaluator>.Instance.GetStandardReputation ( ProgressMin ).minReputation;
			float max = SingletonMonoBehaviour<CafeEvaluator>.Instance.GetStandardReputation ( ProgressMax ).maxReputation;

			// 評価度を最小値～最大値に収める
			reputation = Mathf.Clamp ( reputation, min, max );

            int segment = 0;
			float segmentMinReputation = min;
			// The default is segment 0, running from the clamped minimum up to the first
			// milestone; it covers any value at or below list[0].
			float segmentMaxReputation = list[0].EncountQuest.reputation;

			float reputationMin;
			float reputationMax;
			int i;
			for ( i = 0; i < list.Count; i++ )
			{
				reputationMin = list[i].EncountQuest.reputation;
				// The last milestone's slice runs up to the clamped maximum.
				reputationMax = (i + 1 >= list.Count) ? max : list[i+1].EncountQuest.reputation;
                // The lower bound is exclusive and the upper inclusive, so a value exactly on a
                // milestone belongs to the slice below it.
                if( reputationMin < reputation && reputation <= reputationMax ) {
					segment = i + 1;
					segmentMinReputation = reputationMin;
					segmentMaxReputation = reputationMax;
					break;
				}
            }

			// 各区間に均等にセグメントを割り振る
			float eachDivision = (NormalizedGaugeMax - NormalizedGaugeMin) / (list.Count + 1);
			// The ratio is the position within the chosen slice, 0 at its lower milestone and 1 at
			// its upper one.
			float ratio = (reputation - segmentMinReputation) / (segmentMaxReputation - segmentMinReputation);
			float normalized = (eachDivision * segment) + (ratio * eachDivision);
			return normalized;
		}

		/// <summary>
		/// Tasks are scanned in list order. Those with zero or negative reputation are skipped, and
		/// the first whose progress exceeds the given value is returned; null means no such task
		/// remains.
		/// </summary>
		private QuestTask GetNextReputationEvent(float progress) {
			Quest mainQuest = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMain;
			foreach (QuestTask task in mainQuest.list) {
				if (task.reputation <= 0) {
					continue;
				}
				if (progress < task.progress) {
					return task;
				}
			}
			return null;
		}

		/// <summary>
		/// The realtime wait keeps the sound length independent of Time.timeScale. Stopping affects
		/// the whole standard channel, not just this clip.
		/// </summary>
		private IEnumerator PlayGaugeSE(float time) {
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, MeterSE);
			yield return new WaitForSecondsRealtime(time);
			SingletonMonoBehaviour<SEPlayer>.Instance.StopInstant(SEPlayer.Channel.kStandard);
		}
	}
}
