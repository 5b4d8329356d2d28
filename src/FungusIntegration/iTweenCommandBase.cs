/*
 * Abstract Fungus command that collects tween settings into a Hashtable and starts the tween. It
 * then either continues straight away or waits for iTween to report completion back to this
 * command. Subclasses extend AddTweenParam and override StartTween to launch a specific iTween
 * call.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    /// <summary>
    /// ITweenを使う基本クラス
    /// </summary>
    public abstract class iTweenCommandBase : Command
    {
        /// <summary>
        /// 時間
        /// </summary>
        [Tooltip("時間")]
        public FloatData duration = new FloatData(1f);

        public iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;

        /// <summary>
        /// コマンドの終了を待つ
        /// </summary>
        [Tooltip("コマンドの終了を待つ")]
        public bool waitUntilFinished = true;


        public override void OnEnter()
        {
            var tweenParams = new Hashtable();
            // The table must be complete before StartTween hands it to iTween.
            AddTweenParam(tweenParams);
            StartTween(tweenParams);

            if (!waitUntilFinished)
            {
                Continue();
            }
        }

        public virtual void AddTweenParam(Hashtable tweenParams)
        {
            tweenParams.Add("time", duration.Value);
            tweenParams.Add("easetype", easeType);
            // iTween calls OniTweenComplete by name on this command's game object and passes the
            // command itself, so completion can be matched to the right command.
            tweenParams.Add("oncomplete", "OniTweenComplete");
            tweenParams.Add("oncompletetarget", gameObject);
            tweenParams.Add("oncompleteparams", this);
        }

        public virtual void StartTween(Hashtable tweenParams)
        {
            Debug.LogError("iTweenCommandBase StartTween need override");
        }

        protected virtual void OniTweenComplete(object param)
        {
            var command = param as Command;
            // Several commands on one object receive the same message; only the one passed as the
            // parameter, and only if it was waiting, resumes the block.
            if (command != null && command.Equals(this) && waitUntilFinished)
            {
                Continue();
            }
        }

        public override string GetSummary()
        {
            var waitUntilFinishedString = waitUntilFinished ? ":Wait" : string.Empty;
            return duration.Value + "s" + waitUntilFinishedString;
        }

        public override Color GetButtonColor()
        {
            return new Color32(221, 184, 169, 255);
        }
    }
}
