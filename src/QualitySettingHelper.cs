/*
 * Moves graphics settings between Unity's QualitySettings and the OptionInfo singleton.
 * CopyQualitySettingsToOptionInfo reads the engine's current values into OptionInfo.
 * ApplyQalityLevel goes the other way: it either selects the preset stored in QualityLevel or,
 * when CustomQuality is set, selects the Custom preset and overrides its values one by one.
 */
using UnityEngine;

namespace BRIMELIN
{
    internal class QualitySettingHelper
    {
        /// <summary>
        /// Cast to int and used as the preset index; Custom is also the upper bound that OptionInfo
        /// clamps loaded levels to.
        /// </summary>
        public enum QualityLevel
        {
            Lowest,
            Low,
            Middle,
            High,
            VeryHigh,
            Custom
        }
        /// <summary>
        /// When custom quality is off, the preset index stands in for shadow quality, so preset 3
        /// gives shadow quality 3.
        /// </summary>
        static public int GetShadowQuality()
        {
            if (SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality)
            {
                return SingletonMonoBehaviour<OptionInfo>.Instance.ShadowQuality;
            }
            return QualitySettings.GetQualityLevel();
        }

        static public void CopyQualitySettingsToOptionInfo()
        {
            SingletonMonoBehaviour<OptionInfo>.Instance.ShadowQuality = GetShadowQuality();
            SingletonMonoBehaviour<OptionInfo>.Instance.VSync = (QualitySettings.vSyncCount != 0);
            // masterTextureLimit is the engine's texture mip reduction, where 0 means full
            // resolution.
            SingletonMonoBehaviour<OptionInfo>.Instance.TextureQuality = QualitySettings.masterTextureLimit;
            SingletonMonoBehaviour<OptionInfo>.Instance.AntiAliasing = QualitySettings.antiAliasing;
            SingletonMonoBehaviour<OptionInfo>.Instance.SoftParticles = QualitySettings.softParticles;
            SingletonMonoBehaviour<OptionInfo>.Instance.LODBias = QualitySettings.lodBias;
        }

        static public void ApplyQalityLevel()
        {
            if (SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality)
            {
                ApplyCustomSetting();
            }
            else
            {
                QualitySettings.SetQualityLevel(SingletonMonoBehaviour<OptionInfo>.Instance.QualityLevel);
            }
        }

        /// <summary>
        /// Also sets OptionInfo to the Custom level with CustomQuality on, so later saves reload
        /// into this path; shadows go through OverwriteQualitySettings rather than QualitySettings.
        /// </summary>
        static public void ApplyCustomSetting()
        {
            QualitySettings.SetQualityLevel((int)QualityLevel.Custom);
            SingletonMonoBehaviour<OptionInfo>.Instance.QualityLevel = (int)QualityLevel.Custom;
            SingletonMonoBehaviour<OptionInfo>.Instance.CustomQuality = true;
            QualitySettings.vSyncCount = (SingletonMonoBehaviour<OptionInfo>.Instance.VSync) ? 1 : 0;
            QualitySettings.masterTextureLimit = SingletonMonoBehaviour<OptionInfo>.Instance.TextureQuality;
            QualitySettings.antiAliasing = SingletonMonoBehaviour<OptionInfo>.Instance.AntiAliasing;
            QualitySettings.softParticles = SingletonMonoBehaviour<OptionInfo>.Instance.SoftParticles;
            QualitySettings.lodBias = SingletonMonoBehaviour<OptionInfo>.Instance.LODBias;
            SingletonMonoBehaviour<OptionInfo>.Instance.OverwriteQualitySettings.ApplyShadow(
                SingletonMonoBehaviour<OptionInfo>.Instance.ShadowQuality);
        }
    }
}
