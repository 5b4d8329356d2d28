/*
 * Asset holding the font settings that LocalizeFontSwitcher indexes by its Type value.
 */
using UnityEngine;

namespace BRIMELIN
{

    [CreateAssetMenu(fileName = "LocalizeFontSettingList", menuName = "BRIMELIN/Menu/Data/LocalizeFontSettingList")]
    public class LocalizeFontSettingList : ScriptableObject
    {
        public LocalizeFontSetting[] settings;
    }
}
