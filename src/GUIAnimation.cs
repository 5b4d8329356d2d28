/*
 * Base component for UI animations: subclasses override Run, Stop and IsFinished, while this class
 * plays nothing and always reports itself finished.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class GUIAnimation : MonoBehaviour
    {
        public enum AnimationType
        {
            /// <summary>
            /// アイドル
            /// </summary>
            AnimationTypeIdle,

            /// <summary>
            /// 表示アニメーション
            /// </summary>
            AnimationTypeShow,

            /// <summary>
            /// 消えるアニメーション
            /// </summary>
            AnimationTypeHide,

            /// <summary>
            /// スタート時のアニメーション
            /// </summary>
            AnimationTypeOnStart,

            /// <summary>
            /// Played by subclasses that restart when their object is enabled.
            /// </summary>
            AnimationTypeOnEnable
        }

        /// <summary>
        /// GUIAnimationControllerの管理下から外れているかどうか
        /// </summary>
        [SerializeField]
        private bool isStandAlone;
        /// <summary>
        /// Exposes the serialized flag for code to read or change at run time.
        /// </summary>
        public bool IsStandAlone { get { return isStandAlone; } set { isStandAlone = value; } }

        /// <summary>
        /// 再生を行う
        /// </summary>
        public virtual void Run(AnimationType type)
        {

        }

        /// <summary>
        /// 再生を停止する
        /// </summary>
        public virtual void Stop()
        {

        }

        /// <summary>
        /// Returning true by default means a component with no animation never keeps a caller
        /// waiting.
        /// </summary>
        public virtual bool IsFinished()
        {
            return true;
        }
    }
}
