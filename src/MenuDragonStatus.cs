/*
 * Fills the dragon panel with a health gauge for the selected dragon, the dragon manure count
 * against its inventory maximum, and the dragon's name. The name uses the condition's
 * ArrangementName when it is not empty, and the localized name otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
	public class MenuDragonStatus : MonoBehaviour
	{
		[SerializeField]
		private DragonHealthGaugeFilter dragonHealthGauge;
		[SerializeField]
		private Text dragonName;
		[SerializeField]
		private Character charaDragon;
		[SerializeField]
		private Text manureCount;

		private static readonly string DragonManureCountFormat = "{0} / {1}";

		public void UpdateHealthGauge()
		{
			int dragonIndex = SingletonMonoBehaviour<DragonStatus>.Instance.SelectDragon;
			bool isExist = SingletonMonoBehaviour<DragonStatus>.Instance.Dragons[dragonIndex] != null;
			// The gauge object is only toggled when its state changes, and an empty selected slot
			// hides the gauge and skips the update.
			if (isExist != dragonHealthGauge.gameObject.activeInHierarchy)
			{
				dragonHealthGauge.gameObject.SetActive(isExist);
			}

			if (isExist)
			{
				int healthMax = SingletonMonoBehaviour<DragonStatus>.Instance.GetHealthMax();
				int health = SingletonMonoBehaviour<DragonStatus>.Instance.GetHealth();
				dragonHealthGauge.UpdateGauge(health, healthMax);
			}
		}

		public void SetManureCount()
		{
			int count = SingletonMonoBehaviour<ItemInventory>.Instance.DragonManure.Count;
			int max = SingletonMonoBehaviour<ItemInventory>.Instance.ItemDragonManureMax;
			// e.g. 3 held with a maximum of 10 shows "3 / 10".
			manureCount.text = string.Format(DragonManureCountFormat, count, max);
		}

		public void SetDragonName()
		{
			var condition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(charaDragon);
			var nickname = condition.ArrangementName;
			if (string.IsNullOrEmpty(nickname))
			{
				nickname = LocalizedTextRepository.Find(charaDragon.localizedName);
			}

			dragonName.text = nickname;
		}
	} // class MenuDragonStatus
} // namespace BRIMELIN
