using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// メッセージウィンドウのスキン。
    /// </summary>
    [CreateAssetMenu(menuName = "BRIMELIN/MessageWindowSkin")]
    public class MessageWindowSkin : ScriptableObject
    {
        /// <summary>
        /// メッセージウィンドウの枠。
        /// </summary>
        public Sprite frame;

        /// <summary>
        /// メッセージウィンドウのしっぽ。
        /// </summary>
        public Sprite tail;

        /// <summary>
        /// しっぽの高さ
        /// </summary>
        public int tailY;

        /// <summary>
        /// テキスト用の左右空き幅。
        /// </summary>
        public int textMarginLeftRight;

        /// <summary>
        /// テキスト用の上下空き幅。
        /// </summary>
        public int textMarginTopBottom;
    }
}
