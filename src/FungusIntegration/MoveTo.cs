/*
 * Command that tweens the target to a Transform or position, or along an assigned path. It adds
 * the destination to the shared parameters built by the base and passes them to iTween.MoveTo.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/iTween",
                 "MoveTo",
                 "移動")]
    public class MoveTo : iTweenMoveCommandBase
    {
        public iTweenPath path;

        public bool orienttoPath;

        /// <summary>
        /// 移動先となるTransformまたはそれを持つGameObject
        /// </summary>
        public TransformData _toTransform;

        /// <summary>
        /// 移動先となる位置
        /// </summary>
        public Vector3Data _toPosition;

        /// <summary>
        /// 相対的な位置として扱うか
        /// </summary>
        public bool isLocal;

        public override void AddTweenParam(Hashtable tweenParams)
        {
            base.AddTweenParam(tweenParams);
            // An assigned path takes precedence over both the Transform and the position, and the
            // Transform is in turn preferred over the position.
            if (path != null)
            {
                tweenParams.Add("path", path.WorldPositions);
                tweenParams.Add("orienttoPath", orienttoPath);
            }
            else
            {
                AddPosition(tweenParams, _toTransform, _toPosition);
            }
            tweenParams.Add("isLocal", isLocal);
        }

        public override void StartTweenAction(Hashtable tweenParams)
        {
            iTween.MoveTo(_targetObject.Value, tweenParams);
        }
    }
}
