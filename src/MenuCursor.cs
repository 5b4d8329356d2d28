/*
 * Groups the three images that make up one menu cursor. It resizes them together, pauses and
 * resumes their iTween animations, and switches their fade components between stand-alone and
 * linked mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuCursor : MonoBehaviour
    {
        [SerializeField] private Image cursor = default;
        [SerializeField] private Image cursorOverlay = default;
        [SerializeField] private Image cursorEffect = default;

        public Image Cursor => cursor;

        /// <summary>
        /// All three images get the same sizeDelta, so the overlay and effect stay exactly over the
        /// base cursor.
        /// </summary>
        public void SetSize(Vector2 size)
        {
            cursor.rectTransform.sizeDelta = size;
            cursorEffect.rectTransform.sizeDelta = size;
            cursorOverlay.rectTransform.sizeDelta = size;
        }

        public void PauseAnimation()
        {
            // The true argument also pauses tweens on child objects, not only on this GameObject.
            iTween.Pause(gameObject, true);
        }

        public void ResumeAnimation()
        {
            iTween.Resume(gameObject, true);
        }

        /// <summary>
        /// Requires a GUIAnimationFade on both the overlay and the effect objects, because the
        /// result of GetComponent is used directly.
        /// </summary>
        public void SetIsStandAlone(bool isStandAlone)
        {
            GUIAnimationFade fade = cursorOverlay.gameObject.GetComponent<GUIAnimationFade>();
            fade.IsStandAlone = isStandAlone;
            fade = cursorEffect.gameObject.GetComponent<GUIAnimationFade>();
            fade.IsStandAlone = isStandAlone;
        }
    }
}
