/*
 * Fills one character's entry on a status page by comparing main-quest progress with three
 * milestones in progressInfo: encounter, name reveal and farewell. Before the encounter, the icon
 * is a silhouette and the gauge is empty. Before the name reveal, the name is a localized
 * placeholder. Between encounter and farewell the gauge counts the main-quest tasks passed, and
 * from farewell on it is full in the completed colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuCharacterProgressInfo : MonoBehaviour
	{
		[SerializeField]
		private Character viewCharacter;
		[SerializeField]
		private  MenuProgressInfo progressInfo;
		[SerializeField]
		private Text nameText;
		[SerializeField]
		private Image charaImage;
		[SerializeField]
		private Sprite silhouetteIcon;
		[SerializeField]
		private HealthGauge progressGauge;
		[SerializeField]
		private LocalizedTextReference textReference;

		[SerializeField]
		private Color completedGaugeColor = Color.white;
		[SerializeField]
		private Color currentGaugeColor = Color.white;

		private void Start()
		{
			SetCharacterInfo();

			SetProgressGauge();
		}

		private void SetCharacterInfo()
		{
			bool isVisible = IsVisibleCharacter();
			bool isRaveled = IsNameUnraveled();

			charaImage.sprite = isVisible ? viewCharacter.characterIcon : silhouetteIcon;

			// The one textReference is reused by setting its ID to the silhouette name key before
			// the lookup.
			textReference.TextID = "MenuStatus_SilhouetteName";
			string silhouetteNameText = LocalizedTextRepository.Find(textReference);
			string characterNameText = LocalizedTextRepository.Find(viewCharacter.localizedName);
			nameText.text = isRaveled ? characterNameText : silhouetteNameText;
		}

		private bool IsVisibleCharacter()
		{
			int questProgress = progressInfo.EncountQuest.progress;
			int currentProgress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;

			return currentProgress >= questProgress;
		}

		private bool IsNameUnraveled()
		{
			int questProgress = progressInfo.NameUnraveledQuest.progress;
			int currentProgress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;

			return currentProgress >= questProgress;
		}

		private bool IsCompleteCharacter()
		{
			int questProgress = progressInfo.FarewellQuest.progress;
			int currentProgress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;

			return currentProgress >= questProgress;
		}

		private void SetProgressGauge()
		{
			// The default of 1 out of 1 is a full gauge, which the completed case keeps.
			float current = 1.0f;
			float maximum = 1.0f;
			if (IsCompleteCharacter())
			{
				progressGauge.SetGaugeColor(completedGaugeColor);
			}
			else if (IsVisibleCharacter())
			{
				var mainQuest = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMain;
				int encounter = progressInfo.EncountQuest.progress;
				int farewell = progressInfo.FarewellQuest.progress;
				int progress = SingletonMonoBehaviour<QuestConditionRepository>.Instance.QuestMainProgress;

				int indexEncounter = mainQuest.GetTaskIndex(encounter);
				// Adding 1 counts the farewell task inside the range; e.g. encounter index 3,
				// farewell index 7 and current index 5 give a gauge of 2 out of 5.
				int indexFarewell = mainQuest.GetTaskIndex(farewell) + 1;
				int indexProgress = mainQuest.GetTaskIndex(progress);

				maximum = indexFarewell - indexEncounter;
				current = indexProgress - indexEncounter;

				progressGauge.SetGaugeColor(currentGaugeColor);
			}
			else
			{
				// Not yet met: the gauge shows 0 out of 1 and its colour is left unchanged.
				current = 0.0f;
			}

			progressGauge.UpdateGauge(current, maximum);
		}
	} // class MenuCharacterProgressInfo
} // namespace BRIMELIN
