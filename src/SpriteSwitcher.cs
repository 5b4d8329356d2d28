/*
 * Flip-book animation for a UI Image. Start caches the Image and starts a coroutine that shows the
 * first sprite. The coroutine then advances to the next sprite every switchTime seconds of
 * PauseManager.DeltaTime, wrapping at the end. Setting IsRunning to false ends the loop.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    [RequireComponent(typeof(Image))]
    public class SpriteSwitcher : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] sprites;
        [SerializeField]
        private float switchTime = 0.3f;

        private Image imageUI;
        private bool isRunning;

        /// <summary>
        /// Null until Start has run.
        /// </summary>
        public Image ImageUI { get { return imageUI; } }
        public bool IsRunning { get { return isRunning; } set { isRunning = value; } }

        void Start()
        {
            imageUI = GetComponent<Image>();
            StartCoroutine(SwitchSprites());
        }

        void OnDestroy()
        {
            isRunning = false;
            StopCoroutine(SwitchSprites());
        }

        private System.Collections.IEnumerator SwitchSprites()
        {
            // A coroutine started while isRunning is already true exits at once.
            if (isRunning) yield break;

            isRunning = true;

            int spriteIdx = 0;
            // At least one sprite is required here. Counting down from switchTime and stepping
            // below zero, three sprites show as 0, 1, 2, 0 and so on.
            imageUI.sprite = sprites[spriteIdx];

            float t = switchTime;
            while (isRunning)
            {
                t -= PauseManager.DeltaTime;
                if (t < 0)
                {
                    spriteIdx = ++spriteIdx % sprites.Length;
                    imageUI.sprite = sprites[spriteIdx];
                    t = switchTime;
                }
                yield return null;
            }
        }
    }
}
