/*
 * Exposes a shared menu header's serialized widgets (icon, two localized text setters,
 * controller-UI changer) as read-only properties. It also keeps a static flag that reports whether
 * such a canvas is currently enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuCommonCanvasSetter : MonoBehaviour
    {
        [SerializeField] private Image menuIcon = default;
        [SerializeField] private LocalizedTextSetter mainTitle = default;
        [SerializeField] private LocalizedTextSetter subTitle = default;
        [SerializeField] private ControllerUIChanger inputUIChanger = default;

        /// <summary>
        /// Static, so every instance writes the same flag, and the last OnEnable or OnDisable to
        /// run wins. With two instances, disabling one clears the flag even while the other stays
        /// enabled.
        /// </summary>
        private static bool isVisible;

        public static bool IsVisible
        {
            get
            {
                return isVisible;
            }
        }

        public Image MenuIcon
        {
            get
            {
                return menuIcon;
            }
        }

        public LocalizedTextSetter MainTitle
        {
            get
            {
                return mainTitle;
            }
        }

        public LocalizedTextSetter SubTitle
        {
            get
            {
                return subTitle;
            }
        }

        public ControllerUIChanger InputUIChanger
        {
            get
            {
                return inputUIChanger;
            }
        }

        private void OnEnable()
        {
            isVisible = true;
        }

        private void OnDisable()
        {
            isVisible = false;
        }
    }
}
