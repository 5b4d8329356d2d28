/*
 * Component that fades an Image's alpha between two values with iTween.ValueTo, leaving its colour
 * untouched, according to the entry matching the requested animation type. It plays an OnEnable
 * entry each time the object is enabled and an OnStart entry once from Start. currentanimationData
 * serves as the lock that lets only one entry run until Stop or a non-looping completion clears
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class GUIAnimationFade : GUIAnimation
    {
        [System.Serializable]
        public class GUIAnimationFadeData
        {
            public GUIAnimation.AnimationType animationType;
            public float delay = 0f;
            public iTween.LoopType loopType = iTween.LoopType.none;
            public float duration = 1f;
            public float imageAlphaForm = 1f;
            public float imageAlphaTo = 1f;
            public iTween.EaseType easeType = iTween.EaseType.linear;
            public bool ignoreTimescale = true;
        }

        

        /// <summary>
        /// 画像
        /// </summary>
        private Image targetImage;

        private GUIAnimationFadeData currentanimationData;

        /// <summary>
        /// アニメーションのフェード設定
        /// </summary>
        [SerializeField]
        private GUIAnimationFadeData[] animationData = new GUIAnimationFadeData[1];

        private bool isFinished = true;

        /// <summary>
        /// Stop comes before Run because a run still marked current from an earlier activation
        /// would otherwise make Run return without playing.
        /// </summary>
        void OnEnable()
        {
            //アニメーションデータはなければ実行することが無いのでreturn
            if (this.GetAnimation(AnimationType.AnimationTypeOnEnable) == null)
            {
                return;
            }

            //startとonEnableの2つは特殊なのでここで指定する
            Stop();
            Run(AnimationType.AnimationTypeOnEnable);
        }

        /// <summary>
        /// Unity calls OnEnable before Start, so if an OnEnable entry exists, its run holds the
        /// lock and the OnStart request here is ignored.
        /// </summary>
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
        /// The first matching entry wins; returns null when no entry has the type.
        /// </summary>
        private GUIAnimationFadeData GetAnimation(AnimationType type)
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
            // Ignored while an entry is still current.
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
            // Applies the start alpha at once so the Image does not show its previous opacity
            // during the delay.
            StartImageAlpha();

            // Only the alpha value is tweened, and UpdateImageAlpha writes each step back into the
            // Image colour. During a pause reported by PauseManager the time scale is always
            // ignored.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "time", currentanimationData.duration,
                "delay", currentanimationData.delay,
                "from", currentanimationData.imageAlphaForm,
                "to", currentanimationData.imageAlphaTo,
                "looptype", currentanimationData.loopType,
                "easetype", currentanimationData.easeType,
                "ignoretimescale", PauseManager.IsPaused ? true : currentanimationData.ignoreTimescale,
                 "onupdate", "UpdateImageAlpha",
                 "oncomplete", "CompleteImageAlpha"
                ));

            //都度の終了はなく、何度も遷移するアニメは実行前にStopすること。
            isFinished = (currentanimationData.loopType != iTween.LoopType.none);
        }

        /// <summary>
        /// 再生を停止する
        /// </summary>
        public override void Stop()
        {
            iTween.Stop(this.gameObject);

            isFinished = true;
            currentanimationData = null;
        }

        //--------------------------------------------------------
        //update
        //--------------------------------------------------------

        public void UpdateImageAlpha(float value)
        {
            // Keeps red, green and blue and replaces alpha only: a colour of (1, 0, 0, 1) with
            // value 0.5 becomes (1, 0, 0, 0.5).
            Color buf = targetImage.color;
            buf.a = value;
            targetImage.color = buf;
        }

        public void StartImageAlpha()
        {
            Color buf = targetImage.color;
            buf.a = currentanimationData.imageAlphaForm;
            targetImage.color = buf;
        }

        public void CompleteImageAlpha()
        {
            // A looping fade never clears itself and keeps blocking Run until Stop.
            if (currentanimationData.loopType != iTween.LoopType.none)
            {
                return;
            }

            // Forces the exact final alpha, then releases the lock for the next Run.
            Color buf = targetImage.color;
            buf.a = currentanimationData.imageAlphaTo;
            targetImage.color = buf;

            isFinished = true;
            currentanimationData = null;
        }

        public override bool IsFinished()
        {
            return isFinished;
        }
    }
}
