/*
 * Holds the state of one field action point and decides whether it may be used now. IsActive
 * returns false while any global blocker holds: loading, overlay UI, pause, an open standard
 * dialogue, a pending dish approach or dragon change, or cafe work when checked. It is also false
 * while the point is uncontrollable or in its cooldown, and otherwise returns the flag set through
 * its setter. The cooldown restarts at Awake and each time IsRunning is set false. Subclasses can
 * open a yes/no dialogue with localized texts through the protected helper.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// Unity adds a FieldActionAdapter automatically; it reports this action to the manager when a
    /// Player-tagged collider enters or leaves the trigger.
    /// </summary>
    [RequireComponent( typeof(FieldActionAdapter) )]
    public class FieldAction : MonoBehaviour
    {
        /// <summary>
        /// 優先度.
        /// </summary>
        [SerializeField]
        private int priority;

        public int Priority
        {
            get
            {
                return this.priority;
            }

            set
            {
                this.priority = value;
            }
        }
        
        /// <summary>
        /// アクティブ状態.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// 稼働中.
        /// </summary>
        private bool isRunning;

		/// <summary>
		/// 最終稼働時間.
		/// </summary>
		private float lastRunningTime;

        /// <summary>
        /// デフォルトは自動稼働アクション.
        /// TrueでDragonボタン押下稼働.
        /// </summary>
        [SerializeField]
        private bool isDragonRideAction = false;

        /// <summary>
        /// ローカルスクリプトでの有効フラグ.
        /// </summary>
        private bool isLocalEnable = true;

        /// <summary>
        /// 操作可能かのフラグ.
        /// </summary>
        private bool isEnableControll = true;

		/// <summary>
		/// 稼働インターバル時間(実行間隔に指定した時間空ける).
		/// </summary>
		private float runningInterval = 0.1f;

        /// <summary>
        /// カフェワークの作業中に発動させないかどうか.
        /// </summary>
        private bool isCheckCafeWorks = true;

        /// <summary>
        /// カフェワークの作業中に発動させないかどうか.
        /// </summary>
        public bool IsCheckCafeWorks
        {
            get
            {
                return isCheckCafeWorks;
            }
            // Only subclasses may turn the cafe-work check off.
            protected set
            {
                isCheckCafeWorks = value;
            }
        }

        public bool IsDragonRideAction
        {
            get
            {
                return isDragonRideAction;
            }
        }

        public bool IsActive
        {
            get
            {
                if (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading)
                {
                    return false;
                }

                if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading)
                {
                    return false;
                }

                if(SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene){
                    return false;
                }

                if ( PauseManager.IsPaused ){
                    return false;
                }

                if ( SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) > 0 ){
                    return false;
                }

                if ( !isEnableControll ){
                    return false;
                }

                //取得待機中はアクション使用できない.
                if ( SingletonMonoBehaviour<DragonStatus>.Instance.IsDishGetApproach ){
                    return false;
                }
                //変身待機中はアクション使用できない.
                if ( SingletonMonoBehaviour<DragonStatus>.Instance.IsRequestDragonChange ){
                    return false;
                }

                if ( isCheckCafeWorks ){
                    if ( SingletonMonoBehaviour<PlayableCafeWorks>.Instance.IsWorking ){
                        return false;
                    }
                }

                // 実行間隔チェック.
                if (this.runningInterval > 0.0f)
                {
				    // Unscaled real time is used, so pausing or changing timeScale does not
				    // stretch the cooldown. Example: with the default 0.1 and IsRunning set false
				    // at 5.00 s, IsActive stays false until 5.10 s.
				    float interval = Time.realtimeSinceStartup - this.lastRunningTime;

                    if (interval < this.runningInterval)
                    {
                        return false;
                    }
                }

                // The stored flag counts only after every check passes; IsLocalEnable and
                // IsDragonRideAction play no part in this result.
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }

        public bool IsRunning
        {
            get
            {
                return isRunning;
            }

            set
            {
                isRunning = value;

                // 実行を終了したら、その時間を記録する.
                if (!this.isRunning)
                {
                    // Setting true leaves the timestamp alone; only ending a run restarts the
                    // cooldown.
                    this.lastRunningTime = Time.realtimeSinceStartup;
                }
            }
        }

        public bool IsLocalEnable
        {
            get
            {
                return this.isLocalEnable;
            }

            set
            {
                this.isLocalEnable = value;
            }
        }

        public bool IsEnableControll
        {
            get
            {
                return this.isEnableControll;
            }

            set
            {
                this.isEnableControll = value;
            }
        }

        public float RunningInterval
        {
            get
            {
                return this.runningInterval;
            }

            set
            {
                this.runningInterval = value;
            }
        }

        /// <summary>
        /// Init.
        /// </summary>
        protected virtual void Awake()
        {
            // Starting the cooldown at creation keeps IsActive false for the first runningInterval
            // seconds.
            this.lastRunningTime = Time.realtimeSinceStartup;
        }

        protected void CreateUseDragonManureDialog(LocalizedTextReference textReference, System.Action<int> callback)
        {
            // A fresh reference reuses only the caller's text path, so the three IDs are looked up
            // in that text set without altering the caller's reference.
            LocalizedTextReference reference = new LocalizedTextReference();
            reference.TextPath = textReference.TextPath;
            reference.TextID = "UseDragonManure_Text";
            string messageText = LocalizedTextRepository.Find(reference);
            reference.TextID = "Dialog_Yes";
            string yesButtonText = LocalizedTextRepository.Find(reference);
            reference.TextID = "Dialog_No";
            string noButtonText = LocalizedTextRepository.Find(reference);
            reference = null;

            SingletonMonoBehaviour<DialogueManager>.Instance.CreateUseDragonManureDialog(
                messageText, yesButtonText, noButtonText, 1, callback, Vector3.zero, DialogueManager.Timing.NoWait);
        }
    }
}
