/*
 * Shows or hides the time and weather HUD according to the options, reapplies that setting
 * whenever options are applied, and updates the weather icon only while the HUD is visible.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class TimeWeatherUIManager : MonoBehaviour
    {
        [SerializeField]
        private TimeUIController timeUI;

        [SerializeField]
        private WeatherUIController weatherUI;

        [SerializeField]
        private MenuUIVisibleAttachment visibleAttachment;

        private void Start()
        {
            Setup();

            // Subscribed after the first Setup and unsubscribed in OnDestroy, so the static event
            // does not keep calling this object after it is destroyed.
            OptionSystemContorol.OnApplyOptions += Setup;
        }

        private void Update()
        {
            bool isVisible = visibleAttachment.IsVisible;
            if (isVisible)
            {
                weatherUI.WeatherUpdate();
            }
            // Called every frame, whether the HUD is visible or not.
            visibleAttachment.CheckShowHide();
        }

        private void OnDestroy()
        {
            OptionSystemContorol.OnApplyOptions -= Setup;
        }

        private void Setup()
        {
            bool isShowHUD = SingletonMonoBehaviour<OptionInfo>.Instance.IsShowHUD;
            visibleAttachment.gameObject.SetActive(isShowHUD);
        }
    }
}
