/*
 * Switches an Image between the sprites of a serialized array, chosen by index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>
    /// メニュー画像配列設定画像スクリプト
    /// </summary>
    public class MenuSpriteSetter : MonoBehaviour
    {
        /// <summary>
        /// 画像配列
        /// </summary>
        [SerializeField]
        private Sprite[] sprites;

        /// <summary>
        /// 表示するUIImageオブジェクト
        /// </summary>
        private Image image;

        /// <summary>
        /// 画像配列プロパティ
        /// </summary>
        public Sprite[] Sprites
        {
            get { return sprites; }
        }

        /// <summary>
        /// 画像を設定
        /// </summary>
        /// <param name="index">画像配列Indexアクセス値</param>
        public void SetSprite(int index)
        {
            // The Image on this object is looked up on the first call and cached for later calls.
            if (image == null)
            {
                image = GetComponent<Image>();
            }
            // The object is activated on every call, so a hidden icon becomes visible once a
            // sprite is set; index must lie within sprites.
            image.gameObject.SetActive(true);

            image.sprite = sprites[index];
        }
    }
}
