/*
 * Animates a Text from one integer to another over at most 0.8 s. The duration scales with how far
 * apart the numbers are relative to a caller-given margin. Finishing, whether naturally or by
 * SkipCountUp, writes the target value and invokes then clears any added callbacks. It also sets
 * IsFinished. A new StartCountUp stops a running count first, so only one coroutine drives the
 * text at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>
    /// コインテキストのカウントアップアニメを制御する
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class MenuTextCountUp : MonoBehaviour
    {
        private static readonly float CountUpTime = 0.8f;
        private static readonly string CountUpSE = "UIResultCount";

        private System.Action OnAnimationFinished = null;
        private IEnumerator coroutine;

        private Text countUpText = null;
        private bool isFinished = false;

        int margin;
        int from;
        int to;
        public Text CountUpText {
            get { 
                if (countUpText == null) {
                    countUpText = GetComponent<Text>();
                }
                return countUpText; 
            }
        }
        public bool IsFinished {
            get{
                return isFinished;
            }
        }
        /// <summary>
        /// margin is the difference that earns the full duration; smaller differences run
        /// proportionally shorter.
        /// </summary>
        public void StartCountUp( int from, int to, int margin  )
        {
            if ( countUpText == null ) {
                countUpText = GetComponent<Text>();
            }
            countUpText.enabled = true;

            if (coroutine != null) {
                StopCoroutine(coroutine);
                coroutine = null;
            }
            this.margin = margin;
            this.from = from;
            this.to = to;
            coroutine = CountUp();
            StartCoroutine(coroutine);
        }

        public void SkipCountUp()
        {
            if (coroutine != null) {
                StopCoroutine(coroutine);
                coroutine = null;
            }
            FinishCountUp();
        }

        public void AddCallback(System.Action callback)
        {
            OnAnimationFinished += callback;
        }

        /// <summary>
        /// Callbacks are cleared after one invocation, so they must be added again before each run.
        /// </summary>
        void FinishCountUp()
        {
            if (OnAnimationFinished != null) {
                OnAnimationFinished();
                OnAnimationFinished = null;
            }
            // The final value is only written if the Text has already been fetched, which happens
            // in StartCountUp or the CountUpText getter.
            if (countUpText != null) {
                countUpText.text = to.ToString();
            }
            isFinished = true;
        }

        IEnumerator CountUp()
        {
            isFinished = false;

            // For example, counting 0 to 50 with a margin of 100 gives ratio 0.5 and a 0.4 s
            // count. Equal from and to values give a zero duration, so the loop is skipped.
            float ratio = (float)Mathf.Abs (to - from) / (float)margin;
			ratio = Mathf.Min (1.0f, ratio);
            float finishTime = CountUpTime * ratio;
            float t = 0;
            while (t < finishTime) {
                t += PauseManager.DeltaTime;
                // t/finishTime can slightly exceed 1 on the last frame; Mathf.Lerp clamps it, so
                // the shown value never passes to.
                int coin = Mathf.FloorToInt (Mathf.Lerp ((float)from, (float)to, t / finishTime));
                countUpText.text = coin.ToString();
                yield return null;
            }

            // The count sound plays only on natural completion; SkipCountUp finishes silently.
            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, CountUpSE);
            FinishCountUp ();
        }
    }
}
