/*
 * Bursts a set of UI images outward like a splash. Splash shrinks all images to 0.1, scatters them
 * around the centre, and starts a coroutine that shows them one by one. Each image grows to 1.2
 * and hides itself when its tween ends. Start hides every image so nothing shows before the first
 * splash.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class RandomSplashEffecter : MonoBehaviour
    {
        [SerializeField]
        private Image[] images;

        [SerializeField]
        private float splashRadiusMin = 50;
        [SerializeField]
        private float splashRadiusMax = 100;
        [SerializeField]
        private float scaleTime = 0.4f;
        [SerializeField]
        private float waitInterval = 0.1f;

        private Coroutine effectCoroutine;

        public void Splash()
        {
            SetAllScale(new Vector3(0.1f, 0.1f, 0.1f));
            SetPosRandom();

            if (effectCoroutine != null)
            {
                StopCoroutine(effectCoroutine);
            }
            effectCoroutine = StartCoroutine(EffectStart());
        }

        private void Start()
        {
            foreach (var img in images)
            {
                img.enabled = false;
            }
        }

        IEnumerator EffectStart()
        {
            // One real-time wait is reused between images, so the stagger always ignores the time
            // scale.
            var wait = new WaitForSecondsRealtime(waitInterval);
            for (int i = 0; i < images.Length; i++)
            {
                images[i].enabled = true;

                // Cancelling any earlier tween on the image first means the new growth starts from
                // the 0.1 scale set in Splash and the old tween's hide callback no longer fires.
                iTween.Stop(images[i].gameObject);
                iTween.ScaleTo(images[i].gameObject, iTween.Hash(
                    "time", scaleTime,
                    "scale", new Vector3(1.2f, 1.2f, 1.2f),
                    "oncompletetarget", gameObject,
                    "oncomplete", "SetInvisible",
                    "oncompleteparams", images[i],
                    "ignoretimescale", PauseManager.IsPaused));

                yield return wait;
            }
        }

        private void SetPosRandom()
        {
            // The circle is split into one equal sector per image, and each image lands at a
            // random angle inside its own sector, so they spread all around. With four images each
            // sector is 90 degrees wide and image 1 falls between 90 and 180 degrees, the
            // upper-left quarter.
            var angle = 360f / images.Length;
            for (int i = 0; i < images.Length; i++)
            {
                //angle * slot + random(< angle)
                float degree = UnityEngine.Random.Range(angle * i, angle * (i + 1));

                //三角関数で真円を得る
                //angleはベースに、0~angleだけ減じた値で座標を求める
                float x = Mathf.Cos(degree * Mathf.Deg2Rad);
                float y = Mathf.Sin(degree * Mathf.Deg2Rad);
                var splashDir = new Vector3(x, y, 0);
                // Distance from the centre is random between splashRadiusMin and splashRadiusMax,
                // 50 to 100 by default.
                var dist = UnityEngine.Random.Range(splashRadiusMin, splashRadiusMax);

                images[i].rectTransform.localPosition = splashDir * dist;
            }
        }

        private void SetAllScale(Vector3 scale)
        {
            foreach (var img in images)
            {
                img.rectTransform.localScale = scale;
            }
        }

        /// <summary>
        /// Called by iTween on this object, with the image as parameter, when that image's growth
        /// ends.
        /// </summary>
        private void SetInvisible(Image img)
        {
            img.enabled = false;
        }
    }
}
