/*
 * Gives a UI image a stepped wobble. Start picks a random tilt within plus or minus
 * initAngleRange. A coroutine then turns the image by rotAnglePerFrame every frameInterval seconds
 * of scaled time, wrapping it back into the band whenever it passes the band's lower edge. Setting
 * IsRunning to false ends the loop.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    [RequireComponent(typeof(Image))]
    public class FrameAnimRotater : MonoBehaviour
    {
        [SerializeField]
        private float frameInterval = 0.6f;//アニメーション間隔[秒]
        [SerializeField]
        private float rotAnglePerFrame = 15;//ひとコマに回転する角度
        private float initAngleRange = 20;//初期に設定する角度の範囲(-angle ~ angle)

        private Image image;
        private bool isRunning;
        public bool IsRunning { set { isRunning = value; } }

        void Start()
        {
            image = GetComponent<Image>();
            SetInitRotation();
            StartCoroutine("AutoFrameRotate");
        }

        private void SetInitRotation()
        {
            float min = -initAngleRange;
            float max = initAngleRange;

            float angle = UnityEngine.Random.Range(min, max);

            var rot = image.rectTransform.localEulerAngles;
            rot.z = angle;
            image.rectTransform.localEulerAngles = rot;
        }

        private void FrameRotation()
        {
            var rot = image.rectTransform.localEulerAngles;
            // Subtracting turns the image clockwise; adding 360 keeps a negative difference
            // positive before the modulo, so 10 - 15 becomes 355.
            rot.z = (rot.z - rotAnglePerFrame + 360) % 360;

            //-が-360°になったときに戻してあげる
            var min = initAngleRange;
            var max = 360 - initAngleRange;
            // Angles from 20 to 340 with the defaults lie outside the band, so they are mapped to
            // min + (z - max): 340 becomes 20 and 335 becomes 15, restarting the sweep at the top
            // of the band.
            if (rot.z >= min && rot.z <= max)
            {
                rot.z = min + (rot.z - max);
            }

            image.rectTransform.localEulerAngles = rot;
        }

        private System.Collections.IEnumerator AutoFrameRotate()
        {
            // A second start while already running exits at once, so only one loop turns the
            // image.
            if (isRunning) { yield break; }

            isRunning = true;

            float t = 0;
            while (isRunning)
            {
                t += Time.deltaTime;
                if (t >= frameInterval)
                {
                    // Resetting to 0 drops leftover time, so steps are at least frameInterval
                    // apart and slip later after long frames.
                    t = 0;
                    FrameRotation();
                }
                yield return null;
            }
        }
    }
}
