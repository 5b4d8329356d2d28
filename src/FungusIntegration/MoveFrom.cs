/*
 * Command that places the target at a source point and tweens it back to where it currently is, or
 * runs it along a path. The base builds the shared parameters, this class adds where to come from,
 * and iTween.MoveFrom starts the tween.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/iTween",
                 "MoveFrom",
                 "指定位置から現在位置までキャラ移動")]
    public class MoveFrom : iTweenMoveCommandBase
    {
        public iTweenPath path;

        public bool orienttoPath;

        /// <summary>
        /// 移動元となるTransform (toPositionとは競合する)
        /// </summary>
        public TransformData _fromTransform;

        /// <summary>
        /// 移動元となる位置 (toTransformは_に競合する)
        /// </summary>
        public Vector3Data _fromPosition;

        /// <summary>
        /// 相対的な位置として扱うか
        /// </summary>
        public bool isLocal;


        public override void AddTweenParam(Hashtable tweenParams)
        {
            base.AddTweenParam(tweenParams);
            // When a path is assigned, its world points are used and the from Transform and
            // position are ignored.
            if (path != null)
            {
                tweenParams.Add("path", path.WorldPositions);
                tweenParams.Add("orienttoPath", orienttoPath);
            }
            else
            {
                AddPosition(tweenParams, _fromTransform, _fromPosition);
            }
            tweenParams.Add("isLocal", isLocal);
        }

        public override void StartTweenAction(Hashtable tweenParams)
        {
            iTween.MoveFrom(_targetObject.Value, tweenParams);
        }
    }
}
