/*
 * Component that tweens an Image's colour between two values using iTween.ValueTo, picking the
 * settings entry whose animationType matches the requested one. Only one entry plays at a time.
 * currentanimationData marks the running entry and blocks further Run calls until Stop, or a
 * non-looping tween completing, clears it. An OnStart entry, if present, plays automatically from
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class GUIAnimationColor : GUIAnimation
    {
        [System.Serializable]
        public class GUIAnimationColorData
        {
            public GUIAnimation.AnimationType animationType;
            public float delay = 0f;
            public iTween.LoopType loopType = iTween.LoopType.none;
            public float duration = 1f;
            public Color colorForm = Color.white;
            public Color colorTo = Color.white;
            public iTween.EaseType easeType = iTween.EaseType.linear;
            public bool ignoreTimescale = true;
        }

        /// <summary>
        /// 画像
        /// </summary>
        private Image targetImage;

        /// <summary>
        /// Non-null while an entry is playing; it is both the lock checked by Run and the data read
        /// by the update callbacks.
        /// </summary>
        private GUIAnimationColorData currentanimationData;

        /// <summary>
        /// アニメーションのフェード設定
        /// </summary>
        [SerializeField]
        private GUIAnimationColorData[] animationData = new GUIAnimationColorData[1];

        private bool isFinished = true;

        void Start()
        {
            //アニメーションデータはなければ実行することが無いのでreturn
            if (this.GetAnimation(AnimationType.AnimationTypeOnStart) == null)
            {
                return;
            }

            //startとonEnableの2つは特殊なのでここで指定する
            Run(AnimationType.AnimationTypeOnStart);
        }

        /// <summary>
        /// Returns the first entry with the given type, so a duplicate later in the array is never
        /// used; returns null when none match.
        /// </summary>
        private GUIAnimationColorData GetAnimation(AnimationType type)
        {
            // Enumに登録されていない場合は考慮しないでここでは実装する
            foreach (var ad in this.animationData)
            {
                if (ad.animationType == type)
                {
                    return ad;
                }
            }
            return null;
        }

        /// <summary>
        /// 再生を行う
        /// </summary>
        public override void Run(AnimationType type)
        {
            // A request made while another entry is still running is ignored rather than queued;
            // call Stop first to switch.
            if (currentanimationData != null)
            {
                return;
            }

            currentanimationData = this.GetAnimation(type);

            //anime pattern is missing
            if (currentanimationData == null)
            {
                return;
            }

            //other animation content
            targetImage = this.GetComponent<Image>();
            // Sets the start colour straight away so the Image does not show its old colour during
            // the delay.
            StartImageColor();

            // ValueTo interpolates the two colours and sends each step to UpdateImageColor by
            // name. While PauseManager reports a pause the time scale is always ignored; otherwise
            // the entry decides.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "time", currentanimationData.duration,
                "delay", currentanimationData.delay,
                "from", currentanimationData.colorForm,
                "to", currentanimationData.colorTo,
                "looptype", currentanimationData.loopType,
                "easetype", currentanimationData.easeType,
                "ignoretimescale", PauseManager.IsPaused ? true : currentanimationData.ignoreTimescale,
                "onupdate", "UpdateImageColor",
                "oncomplete", "CompleteImageColor"
                ));

            //都度の終了はなく、何度も遷移するアニメは実行前にStopすること。
            isFinished = (currentanimationData.loopType != iTween.LoopType.none);
        }

        /// <summary>
        /// 再生を停止する
        /// </summary>
        public override void Stop()
        {
            // Stops every iTween on this object and frees the lock so the next Run can start.
            iTween.Stop(this.gameObject);

            isFinished = true;
            currentanimationData = null;
        }

        //--------------------------------------------------------
        //update
        //--------------------------------------------------------

        public void UpdateImageColor(Color value)
        {
            targetImage.color = value;
        }

        public void StartImageColor()
        {
            targetImage.color = currentanimationData.colorForm;
        }

        public void CompleteImageColor()
        {
            // Looping entries stay current until Stop is called.
            if (currentanimationData.loopType != iTween.LoopType.none)
            {
                return;
            }

            // Snaps to the exact end colour before releasing the lock.
            targetImage.color = currentanimationData.colorTo;

            isFinished = true;
            currentanimationData = null;
        }

        public override bool IsFinished()
        {
            return isFinished;
        }
    }
}
