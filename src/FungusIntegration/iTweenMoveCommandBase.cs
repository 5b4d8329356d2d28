/*
 * Abstract base for the move, rotate, look, shake and punch commands, built on the Fungus
 * iTweenCommand. DoTween builds a Hashtable through the AddTweenParam chain, where subclasses
 * append their own keys after the base ones, then calls StartTweenAction to launch the iTween
 * call. When a start or stop animation name is set, it also fetches an animation changer for the
 * target. The start clip plays at once, and the stop clip is scheduled stopAnimationStartTime
 * seconds before the tween ends. Helpers choose between a Transform and a vector for positions,
 * rotations and look targets.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    /// <summary>
    /// ITweenを使う基本クラス
    /// </summary>
    public abstract class iTweenMoveCommandBase : iTweenCommand
    {
        /// <summary>
        /// Options passed straight to ChangeAnimation for the start or the stop clip.
        /// </summary>
        [System.Serializable]
        public struct AnimationOption
        {
            public bool force;
            public bool blend;
            public bool loop;
            public bool isResetFace;

            /// <summary>
            /// クリップの再生開始タイミング 0～1
            /// clamp
            /// </summary>
            public float normalizedTime;

            public AnimationOption (bool force, bool blend, bool loop, bool isResetFace, float normalizedTime)
            {
                this.force = force;
                this.blend = blend;
                this.loop = loop;
                this.isResetFace = isResetFace;
                this.normalizedTime = normalizedTime;
            }

            /// <summary>
            /// Short flags for the summary: for example, force and loop set with blend off gives
            /// "fl". isResetFace and normalizedTime are not shown.
            /// </summary>
            public string GetSummary()
            {
                return (force ? "f" : string.Empty)
                        + (blend ? "b" : string.Empty)
                        + (loop ? "l" : string.Empty);
            }
        }

        [Tooltip("開始時のアニメーション(何もしない場合は空)")]
        public string startAnimation;

        [Tooltip("停止時のアニメーション(何もしない場合は空)")]
        public string stopAnimation;

        [Tooltip("開始アニメーション時のオプション")]
        [SerializeField]
        public AnimationOption startAnimationOption = new AnimationOption(true, false, true, false, -1);

        /// <summary>
        /// Seconds before the tween's end at which the stop clip begins.
        /// </summary>
        [Tooltip("停止アニメーションの開始タイミング(完了からの時間)")]
        public float stopAnimationStartTime = 0.3f;

        [Tooltip("停止アニメーション時のオプション")]
        [SerializeField]
        public AnimationOption stopAnimationOption = new AnimationOption(false, false, true, false, -1);

        /// <summary>
        /// Set in DoTween only when a start or stop animation is named, and read later by
        /// StopAnimation.
        /// </summary>
        private EventSceneAnimationChanger animationChanger;

        public iTweenMoveCommandBase()
        {
            // Makes linear the default ease for these commands; a saved inspector value still
            // overrides it.
            easeType = iTween.EaseType.linear;
        }

        public override void OnEnter ()
        {
            base.OnEnter();
        }

        public override void DoTween()
        {
            GameObject go = _targetObject.Value;

            //アニメーションの土台を作る
            Hashtable iTweenHashtable = new Hashtable();
            // Subclass overrides call base first, so the shared keys go in before their own;
            // adding any key twice makes Hashtable.Add throw.
            AddTweenParam(iTweenHashtable);

            //動作の実行
            StartTweenAction(iTweenHashtable);

            //アニメーション情報の取得
            if (!string.IsNullOrEmpty(startAnimation) || !string.IsNullOrEmpty (stopAnimation))
            {
                // Fetched only when needed; both animation branches below rely on this having run.
                animationChanger = EventAnimationService.GetEventSceneAnimationChanger(go, false);
            }

            //開始アニメーション
            if (!string.IsNullOrEmpty (startAnimation))
            {
                string clipName = AnimationNameHelper.ToClipName (animationChanger, startAnimation, true);
                animationChanger.ChangeAnimation(clipName, startAnimationOption.force, startAnimationOption.blend, startAnimationOption.loop, startAnimationOption.isResetFace, startAnimationOption.normalizedTime);
            }


            //停止アニメーション
            if (!string.IsNullOrEmpty (stopAnimation))
            {
                // The stop clip is delayed by duration minus stopAnimationStartTime: with a 2
                // second tween and 0.3, it plays after 1.7 seconds.
                Invoke("StopAnimation", _duration - stopAnimationStartTime);
            }
        }

        /// <summary>
        /// Runs through Invoke by name, so renaming this method breaks the scheduled stop
        /// animation.
        /// </summary>
        private void StopAnimation ()
        {
            string clipName = AnimationNameHelper.ToClipName (animationChanger, stopAnimation, true);
            animationChanger.ChangeAnimation(clipName, stopAnimationOption.force, stopAnimationOption.blend, stopAnimationOption.loop, stopAnimationOption.isResetFace, stopAnimationOption.normalizedTime);
        }

        /// <summary>
        /// tweenの開始時にDoTweenから呼ばれる関数
        /// </summary>
        public virtual void StartTweenAction (Hashtable tweenParams)
        {
        }

        public virtual void AddTweenParam(Hashtable tweenParams)
        {
            // Keys shared by every subclass. oncompleteparams passes this command so the
            // completion handler can tell it apart from other tweens on the same object.
            tweenParams.Add("name", _tweenName.Value);
            tweenParams.Add("time", _duration.Value);
            tweenParams.Add("easetype", easeType);
            tweenParams.Add("looptype", loopType);
            tweenParams.Add("oncomplete", "OniTweenComplete");
            tweenParams.Add("oncompletetarget", gameObject);
            tweenParams.Add("oncompleteparams", this);
        }

        public override string GetSummary()
        {
            if (_targetObject.Value == null)
            {
                return "Error: No target object selected";
            }
            // Reports a stop clip that would need to start before the tween itself: for example, a
            // duration of 0.2 with a start time of 0.3 gives -0.1.
            if (string.IsNullOrEmpty (stopAnimation) != true && (_duration - stopAnimationStartTime) < 0)
            {
                return "Error: Stopアニメーションの開始タイミングが duration 内に収まっていません。";
            }

            string animString = string.Empty;
            if (!string.IsNullOrEmpty (startAnimation) || !string.IsNullOrEmpty (stopAnimation))
            {
                // Shows both clips with their flags, for example ":walk(fl)->idle()".
                animString = ":" + startAnimation + "(" + startAnimationOption.GetSummary () + ")" +
                    "->" +
                    stopAnimation + "(" + stopAnimationOption.GetSummary () + ")";
            }

            var waitUntilFinishedString = waitUntilFinished ? ":Wait" : string.Empty;
            return FungusIntegrationService.GetObjectName(_targetObject) + ":" + _duration.Value + "s" + waitUntilFinishedString + animString;
        }

        protected void AddAxis(Hashtable tweenParams, iTweenAxis axis)
        {
            // iTweenAxis values other than X, Y and Z add no axis key.
            switch (axis)
            {
                case iTweenAxis.X:
                    tweenParams.Add("axis", "x");
                    break;
                case iTweenAxis.Y:
                    tweenParams.Add("axis", "y");
                    break;
                case iTweenAxis.Z:
                    tweenParams.Add("axis", "z");
                    break;
            }
        }

        /// <summary>
        /// LootToを使う場合のvalue処理
        /// </summary>
        protected void AddLookTarget(Hashtable tweenParams, TransformData transfromData, Vector3Data position)
        {
            // A non-null Transform always wins, and the vector is used only when the Transform
            // field is empty. AddRotation and AddPosition below follow the same rule.
            if (transfromData.Value == null)
            {
                tweenParams.Add("looktarget", position.Value);
            }
            else
            {
                tweenParams.Add("looktarget", transfromData.Value);
            }
        }

        /// <summary>
        /// transformかvectorDataかどちらがあるかでHashTableに値をセットする
        /// </summary>
        protected void AddRotation(Hashtable tweenParams, TransformData transfromData, Vector3Data rotation, bool isLocal)
        {
            if (transfromData.Value == null)
            {
                tweenParams.Add("rotation", rotation.Value);
            }
            else
            {
                tweenParams.Add("rotation", transfromData.Value);
            }
            // Added in both branches, so callers must not add isLocal themselves.
            tweenParams.Add("isLocal", isLocal);
        }

        /// <summary>
        /// transformとpositionからどちらがあるかでHashTableに値をセットする
        /// </summary>
        protected void AddPosition(Hashtable tweenParams, TransformData transfromData, Vector3Data position)
        {
            if (transfromData.Value == null)
            {
                tweenParams.Add("position", position.Value);
            }
            else
            {
                tweenParams.Add("position", transfromData.Value);
            }
        }
    }
}
