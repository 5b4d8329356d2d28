/*
 * Component that slides its object between two local positions with iTween.MoveTo, using the entry
 * whose animationType matches the requested one. OnEnable restarts an OnEnable entry on every
 * activation, and Start plays an OnStart entry. currentanimationData locks out further Run calls
 * until Stop or a non-looping completion clears it.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class GUIAnimationMove : GUIAnimation
    {
        [System.Serializable]
        public class GUIAnimationMoveData
        {
            public GUIAnimation.AnimationType animationType;
            public float delay = 0f;
            public iTween.LoopType loopType = iTween.LoopType.none;
            public float duration = 1f;
            public Vector3 moveFrom = Vector3.zero;
            public Vector3 moveTo = Vector3.zero;
            public iTween.EaseType easeType = iTween.EaseType.linear;
            public bool ignoreTimescale = true;
        }

        private GUIAnimationMoveData currentanimationData;

        /// <summary>
        /// アニメーションのフェード設定
        /// </summary>
        [SerializeField]
        private GUIAnimationMoveData[] animationData = new GUIAnimationMoveData[1];

        /// <summary>
        /// Hands out the serialized array itself, so changes made through it affect later runs.
        /// </summary>
        public GUIAnimationMoveData[] AnimationData
        {
            get { return animationData; }
        }

        private bool isFinished = true;

        /// <summary>
        /// Stopping first clears any lock left from a previous activation, so the OnEnable entry
        /// always replays.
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
        /// Because OnEnable runs first, an existing OnEnable entry already holds the lock and this
        /// call then does nothing.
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
        /// The first entry of the requested type is used; null means there is nothing to play.
        /// </summary>
        private GUIAnimationMoveData GetAnimation(AnimationType type)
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
            // Requests made while an entry is current are dropped.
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
            StartMove();

            // islocal makes moveTo a local position, matching StartMove, which places the object
            // at moveFrom in local space first. Completion is reported to CompleteMove by name.
            iTween.MoveTo(this.gameObject, iTween.Hash(
                "position", currentanimationData.moveTo,
                "time", currentanimationData.duration,
                "delay", currentanimationData.delay,
                "looptype", currentanimationData.loopType,
                "easetype", currentanimationData.easeType,
                "ignoretimescale", PauseManager.IsPaused ? true : currentanimationData.ignoreTimescale,
                "oncomplete", "CompleteMove",
                "islocal", true
                ));

            //都度の終了はなく、何度も遷移するアニメは実行前にStopすること。
            isFinished = (currentanimationData.loopType != iTween.LoopType.none);
        }

        /// <summary>
        /// 再生を停止する
        /// </summary>
        public override void Stop()
        {
            // Cancels all iTweens on this object, including any not started by this component.
            iTween.Stop(this.gameObject);

            isFinished = true;
            currentanimationData = null;
        }

        public void StartMove()
        {
            this.gameObject.transform.localPosition = currentanimationData.moveFrom;
        }

        public void CompleteMove()
        {
            // A looping move keeps the lock until Stop.
            if (currentanimationData.loopType != iTween.LoopType.none)
            {
                return;
            }

            // Lands exactly on moveTo before the next Run is allowed.
            this.gameObject.transform.localPosition = currentanimationData.moveTo;

            isFinished = true;
            currentanimationData = null;
        }

        public override bool IsFinished()
        {
            return isFinished;
        }
    }
}
