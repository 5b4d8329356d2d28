/*
 * Asset data naming an asset bundle and the font file to load from it, with separate file names
 * for Korean and Traditional Chinese.
 */
using UnityEngine;

namespace BRIMELIN
{

    [CreateAssetMenu(fileName = "LocalizeFontSetting", menuName = "BRIMELIN/Menu/Data/LocalizeFontSetting")]
    public class LocalizeFontSetting : ScriptableObject
    {
        public string fontAssetBundleName = string.Empty;
        public string fontFileName        = string.Empty;
        public string fontFileNameKO      = string.Empty;
        public string fontFileNameZHTW    = string.Empty;
    }

}
