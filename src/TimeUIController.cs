/*
 * Rotates a clock-face image every frame to match the in-game time of day. The game timer's
 * elapsed time plus a serialized base offset is wrapped to one day and turned into a fraction of a
 * full turn. The parent's own z rotation is added so the dial stays aligned when the parent is
 * rotated.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class TimeUIController : MonoBehaviour
    {
        /// <summary>
        /// 時間の最大時
        /// </summary>
        [SerializeField]
        private int baseHours = 24;

        /// <summary>
        /// 時間の最初の分
        /// </summary>
        [SerializeField]
        private int baseMinutes;

        /// <summary>
        /// 時間の最初の秒
        /// </summary>
        [SerializeField]
        private int baseSeconds;

        /// <summary>
        /// 時間アイコン
        /// </summary>
        [SerializeField]
        private Image timeImg;

        /// <summary>
        /// Uiの親
        /// </summary>
        [SerializeField]
        private RectTransform uiParent;

        /// <summary>
        /// 開催期間
        /// </summary>
        private System.TimeSpan basePeriod;

        /// <summary>
        /// 一日の総秒数
        /// </summary>
        private static readonly float TotalSeconds = 86400f;

        public Image TimeImg { get { return timeImg; } }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Start()
        {
            // The defaults of 24 hours, 0 minutes and 0 seconds give exactly one day, 86,400
            // seconds.
            basePeriod = new System.TimeSpan(baseHours, baseMinutes, baseSeconds);
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        private void Update()
        {
            Vector3 euler = timeImg.rectTransform.eulerAngles;
            euler.z = CalcEulerAngle();

            timeImg.rectTransform.eulerAngles = euler;
        }

        /// <summary>
        /// 回転角を計算する
        /// </summary>
        private float CalcEulerAngle()
        {
            // For example, a game time of 6 hours (21,600 s) plus the default 86,400 s gives
            // 108,000 s, which wraps to 21,600 s, a rate of 0.25 and an angle of -90 degrees plus
            // the parent's z.
            var buf = (float)(SingletonMonoBehaviour<GameTimer>.Instance.GameTime.TotalSeconds + basePeriod.TotalSeconds) % TotalSeconds;
            float rate = buf / TotalSeconds;
            // The negative factor makes the z angle fall as time advances, so the image turns
            // clockwise.
            return -360f * rate + uiParent.eulerAngles.z;
        }
    }

}
