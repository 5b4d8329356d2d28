/*
 * Turns the day's average order satisfaction into a customer-voice evaluation, then shows its
 * emotion stamp and voice prefab. The evaluation is computed on first need by CreateIcons and
 * cached for GetEvaluation. Icon creation is guarded, so animating and skipping do not duplicate
 * the voice object or replay the stamp sound.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuCustomerVoiceStatus : MonoBehaviour, IMenuAnimator
	{
		[SerializeField]
		private CustomerVoiceEvaluationList evaluationList;
		[SerializeField]
		private Image emotionIcon;
		[SerializeField]
		private Transform voiceParent;

		private static readonly string StampSE = "UIResultStamp";

		private GameObject voiceIconObj;
		private bool isAnimationFinished;
		private CustomerVoiceEvaluation evaluation;

		public CustomerVoiceEvaluation GetEvaluation()
		{
			return evaluation;
		}

		private void SetCustomerVoiceInfo()
		{
			float sumSatisfaction = SingletonMonoBehaviour<CafeReputation>.Instance.DailyTotalOrderSatisfaction;
			int visitorCount = SingletonMonoBehaviour<CafeReputation>.Instance.VisitorCount;

			float lower = SingletonMonoBehaviour<CafeEvaluator>.Instance.EvaluatedPointToSatisfaction(SingletonMonoBehaviour<OrderEvaluator>.Instance.OrderEvaluationLower);
			float upper = SingletonMonoBehaviour<CafeEvaluator>.Instance.EvaluatedPointToSatisfaction(SingletonMonoBehaviour<OrderEvaluator>.Instance.OrderEvaluationUpper);

			// The average satisfaction per visitor is mapped to a percentage between the
			// satisfaction of the lowest and highest order evaluations; e.g. lower 2, upper 6 and
			// an average of 5 give 75.
			float dailySatisfaction = sumSatisfaction / visitorCount;
			float temp = (dailySatisfaction - lower) / (upper - lower) * 100.0f;
			evaluation = evaluationList.GetEvaluation(temp);
		}

		private void CreateVoice(GameObject voicePrefab)
		{
			// Only one voice instance is made, and later calls keep the first.
			if (voiceIconObj != null) { return; }

			voiceIconObj = Instantiate(voicePrefab, voiceParent, false);
		}

		private void SetEmotionIcon(Sprite sprite)
		{
			// An active icon means the stamp was already shown, so the sound plays once.
			if (emotionIcon.gameObject.activeInHierarchy) { return; }

			emotionIcon.sprite = sprite;
			emotionIcon.gameObject.SetActive(true);
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, StampSE);
		}

		public void StartAnim()
		{
			StartCoroutine(Animation());
		}

		public void SkipAnim()
		{
			if (IsAnimationFinished()) { return; }

			CreateIcons();
			isAnimationFinished = true;
		}

		public bool IsAnimationFinished()
		{
			return isAnimationFinished;
		}

		private IEnumerator Animation()
		{
			isAnimationFinished = false;

			CreateIcons();
			ShowAnimation(voiceIconObj);
			ShowAnimation(emotionIcon.gameObject);

			// Finished is reported one real-time second after the show animations start,
			// regardless of time scale.
			yield return new WaitForSecondsRealtime(1.0f);

			isAnimationFinished = true;
		}
		
		private void CreateIcons()
		{
			if (evaluation == null)
			{
				SetCustomerVoiceInfo();
			}

			SetEmotionIcon(evaluation.emotionIcon);
			CreateVoice(evaluation.voicePrefab);
		}

		private void ShowAnimation(GameObject obj)
		{
			var animation = obj.GetComponent<GUIAnimationController>();
			animation.CheckGUIAnimation();
			animation.Show(true);
		}
	} // class MenuCustomerVoiceStatus
} // namespace BRIMELIN
