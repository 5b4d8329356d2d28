/*
 * Notification element data: optional icon, text area size and icon-to-text gap.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class DialogueNotificationElement : DialogueElement
    {
        public Sprite icon;
        public Vector2 textRect = new Vector2( 460.0f, 100.0f );
        public float iconSpace = 16.0f;
    }
}
