/*
 * Scales a RectTransform's height, or its width when isIdentity is false, so an image band fills
 * the space left once the target layout is scaled to the screen width. For example, with target
 * 1920x1080, imageSize.y 120 and a 1920x1200 screen: ratio1 = 1, height = 960, letterbox = 240,
 * letterboxHeight = 120, ratio2 = 2, so the size is doubled. An imageSize.y of 0 returns early,
 * leaving the size unchanged. The calculation runs once, in Start.
 */
using UnityEngine;

namespace BRIMELIN
{
    [RequireComponent(typeof(RectTransform))]
    public class MultiResolutionAdjuster : MonoBehaviour
    {
        private RectTransform rect;

        [SerializeField]
        private Vector2 targetResolution = new Vector2(1920f, 1080f);

        [SerializeField]
        private Vector2 imageSize = new Vector2(0f, 0f);

        // trueなら高さ、falseなら幅を調整する
        [SerializeField]
        private bool isIdentity = true;

        private void Start()
        {
            rect = GetComponent<RectTransform>();
            var ratio1 = (float) Screen.width / targetResolution.x;
            var height = targetResolution.y - imageSize.y;

            var letterbox = (Screen.height) - height * ratio1;
            var letterboxHeight = imageSize.y * ratio1;
            if (letterboxHeight == 0f) return;
            var ratio2 = letterbox / letterboxHeight;
            var size = rect.sizeDelta;
             
            if (isIdentity)
            {
                size.y *= ratio2;
            }
            else
            {
                size.x *= ratio2;
            }
            rect.sizeDelta = size;
        }
    }
}
