/*
 * Hides a set of UI parent objects while a story conversation, scene loading, an overlay UI scene
 * or the title is active, and shows them otherwise. When shown, images and texts fade in from
 * transparent over one second. CheckShowHide must be called by other code and acts only when the
 * wanted state differs from isVisible. Hiding is immediate, with no fade-out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class MenuUIVisibleAttachment : MonoBehaviour
    {
        // フェード時にフェードさせるUIの一覧
        [SerializeField]
        private Image[] fadeImages;
        [SerializeField]
        private GameObject[] uiParents;
        [SerializeField]
        private Text[] fadeTexts;

        /// <summary>
        /// Original colors of each fade target, captured the first time FadeUpdate runs and never
        /// refreshed; every fade scales these stored alphas rather than the current ones, which the
        /// fade itself overwrites.
        /// </summary>
        private Color[] fadeImageColors;
        private Color[] fadeTextColors;

        /// <summary>
        /// Starts false, so the first CheckShowHide call outside the hidden states activates the
        /// parents and fades in.
        /// </summary>
        private bool isVisible;

        public bool IsVisible { get {return isVisible; } }

        public void CheckShowHide()
        {
            if (ConversationSequencer.IsStoryConversation 
                || SceneSequencer.Instance.IsLoading 
                || SceneSequencer.Instance.IsOverlayUIScene
                || SceneSequencer.IsInTitle())
            {
                if (isVisible)
                {
                    // ストーリー演出中は非表示
                    SetUIVisible(false);
                }
            }
            else
            {
                if (!isVisible)
                {
                    SetUIVisible(true);
                }
            }
        }

        private void SetUIVisible(bool isEnable)
        {
            isVisible = isEnable;
            SetActiveUIs(isEnable);
            if (isVisible)
            {
                // Alpha is set to 0 before the tween starts so the UI does not flash at full
                // opacity. Stop cancels any earlier tween on this object. The tween calls
                // FadeUpdate by name with a value rising linearly from 0 to 1, and it ignores time
                // scale so the fade still runs while the game is paused.
                FadeUpdate(0);
                iTween.Stop(gameObject);
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0f,
                    "to", 1f,
                    "time", 1f,
                    "easetype", iTween.EaseType.linear,
                    "onupdate", "FadeUpdate",
                    "onupdatetarget", gameObject,
                    "ignoretimescale", true));
            }
        }

        /// <summary>
        /// Each target's alpha becomes its stored alpha times a; for example, an image with base
        /// alpha 0.8 at a = 0.5 gets 0.4. The first call, made with a = 0, captures the colors
        /// before changing them.
        /// </summary>
        private void FadeUpdate(float a)
        {
            if (fadeImageColors == null)
            {
                int imagesCount = fadeImages.Length;
                int textsCount = fadeTexts.Length;
                fadeImageColors = new Color[imagesCount];
                fadeTextColors = new Color[textsCount];
                for (int i = 0; i < imagesCount; i++)
                {
                    fadeImageColors[i] = fadeImages[i].color;
                }
                for (int i = 0; i < textsCount; i++)
                {
                    fadeTextColors[i] = fadeTexts[i].color;
                }
            }
            for (int i = 0; i < fadeImages.Length; i++)
            {
                var baseColor = fadeImageColors[i].a;
                SetImageAlpha(fadeImages[i], baseColor * a);
            }
            for (int i = 0; i < fadeTexts.Length; i++)
            {
                var baseColor = fadeTextColors[i].a;
                SetTextAlpha(fadeTexts[i], baseColor * a);
            }
        }

        private void SetActiveUIs(bool isEnable)
        {
            for (int i = 0; i < uiParents.Length; i++)
            {
                uiParents[i].SetActive(isEnable);
            }
        }

        private void SetImageAlpha(Image img, float a)
        {
            var color = img.color;
            color.a = a;
            img.color = color;
        }

        private void SetTextAlpha(Text text, float a)
        {
            var color = text.color;
            color.a = a;
            text.color = color;
        }
    }
}
