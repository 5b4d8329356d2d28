/*
 * Shows today's and yesterday's visitor counts from CafeReputation. Yesterday's count is written
 * straight into its text, today's counts up from zero, and when that count-up ends a trend icon
 * compares the two. StartAnim and SkipAnim both register SetIcon as the counter's callback before
 * running or skipping it, and the finished state is the counter's own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    /// <summary>
    /// 本日・前日の来客数表示コンポーネント
    /// </summary>
    public class MenuVisitorStatus : MonoBehaviour, IMenuAnimator
    {
        /// <summary>
        /// 本日の来店人数カウンター
        /// </summary>
        [SerializeField]
        private MenuTextCountUp counterToday;

        /// <summary>
        /// 前日の来店人数カウンター
        /// </summary>
        [SerializeField]
        private MenuTextCountUp counterYesterday;

        /// <summary>
        /// 現在の状態アイコン
        /// </summary>
        [SerializeField]
        private MenuSpriteSetter spriteSetter;

        /// <summary>
        /// カウントアップするマージン
        /// </summary>
        private readonly int CountUpMargin = 50;

        /// <summary>
        /// カウントのフォーマット
        /// </summary>
        private readonly string CountFormat = "{0}";

        /// <summary>
        /// 前日の来客数をセットする
        /// </summary>
        public void SetYesterdaysVisitorCount()
        {
            int count = SingletonMonoBehaviour<CafeReputation>.Instance.VisitorCountOld;
            // Written directly, without any count-up.
            this.counterYesterday.CountUpText.text = string.Format(this.CountFormat,count);
        }

        /// <summary>
        /// 本日来客数をセットする
        /// </summary>
        public void SetTodaysVisitorCount()
        {
            int count = SingletonMonoBehaviour<CafeReputation>.Instance.VisitorCount;
            // Counts from 0 to today's total; the margin of 50 is passed to MenuTextCountUp
            // unchanged.
            this.counterToday.StartCountUp(0, count, this.CountUpMargin);
        }

        /// <summary>
        ///　アイコンをセットする
        /// </summary>
        public void SetIcon()
        {
            int oldCount = SingletonMonoBehaviour<CafeReputation>.Instance.VisitorCountOld;
            int newCount = SingletonMonoBehaviour<CafeReputation>.Instance.VisitorCount;
            // Icon 0 when today's count is higher, 1 when it is equal and 2 when it is lower; for
            // example, 12 today against 10 yesterday gives 0.
            int iconNumber = 0;

            if(newCount == oldCount)
            {
                iconNumber = 1;
            }
            else if(newCount < oldCount)
            {
                iconNumber = 2;
            }

            this.spriteSetter.SetSprite(iconNumber);
        }

        /// <summary>
        /// アニメーション再生
        /// </summary>
        public void StartAnim()
        {
            // The callback is registered before the count starts, so the icon is set once it
            // finishes.
            this.counterToday.AddCallback(this.SetIcon);
            this.SetTodaysVisitorCount();
        }

        /// <summary>
        /// アニメーションスキップ
        /// </summary>
        public void SkipAnim()
        {
            // There is nothing to skip once the counter has finished.
            if (IsAnimationFinished())
            {
                return;
            }

            this.counterToday.AddCallback(this.SetIcon);
            this.counterToday.SkipCountUp();
        }

        /// <summary>
        /// アニメーションの状態取得
        /// </summary>
        /// <returns>アニメーション再生中状態</returns>
        public bool IsAnimationFinished()
        {
            return counterToday.IsFinished;
        }
    }
}
