/*
 * Sets the two sprites of one notification icon made by the shortage view: the frame sprite that
 * marks the stock level and the category icon inside it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>
    /// 余剰不足アイコンインスタンスに付けるコンポーネント
    /// </summary>
    public class MenuShortageIcon : MonoBehaviour
    {
        /// <summary>
        /// フレーム画像
        /// </summary>
        [SerializeField]
        private Image flame;

        /// <summary>
        /// 食材カテゴリアイコン画像
        /// </summary>
        [SerializeField]
        private Image icon;

        /// <summary>
        /// アイコンを設定する
        /// </summary>
        public void SetIcon(Sprite flameSprite, Sprite iconSprite)
        {
            flame.sprite = flameSprite;
            icon.sprite = iconSprite;
        }
    }
}
