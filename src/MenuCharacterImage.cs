/*
 * Resizes and moves the whole element through its own transform, toggles the two outline images
 * together, and exposes the overlay image to callers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuCharacterImage : MonoBehaviour
    {
        [SerializeField] private Image character;
        [SerializeField] private Image outline;
        [SerializeField] private Image outlineEffect;
        [SerializeField] private Image overlay;

        public Image Overlay => overlay;

        public void SetScale(float scale)
        {
            // Only x and y change; z keeps its current value.
            var localScale = transform.localScale;
            localScale.x = scale;
            localScale.y = scale;
            transform.localScale = localScale;
        }

        public void EnableOutline(bool isEnable)
        {
            // Both outline images take the same flag.
            outline.enabled = isEnable;
            outlineEffect.enabled = isEnable;
        }

        public void SetPosition(Vector3 localPos)
        {
            transform.localPosition = localPos;
        }
    }
}
