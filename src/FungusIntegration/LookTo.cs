/*
 * Command that turns the target object to face either a Transform or a fixed point over the
 * configured time, optionally on one axis only. It adds its look target and axis to the shared
 * tween parameters, then hands them to iTween.LookTo.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    /// <summary>
    /// Rotates a game object to look at a Transform or Position over time.
    /// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "LookTo",
                 "指定のTransformまたはPositionの方向へ回転")]
    public class LookTo : iTweenMoveCommandBase
    {
        /// <summary>
        /// 向きたい方向の対象となるTransform (toPositionとは競合する)
        /// </summary>
        public TransformData _toTransform;

        /// <summary>
        /// 向きたい方向の対象となる位置 (toTransformは_に競合する)
        /// </summary>
        public Vector3Data _toPosition;

        /// <summary>
        /// 回転させる軸
        /// </summary>
        public iTweenAxis axis;

        public override void AddTweenParam(Hashtable tweenParams)
        {
            base.AddTweenParam(tweenParams);
            // A set Transform takes precedence; the position is used only when the Transform is
            // null.
            AddLookTarget(tweenParams, _toTransform, _toPosition);
            AddAxis(tweenParams, axis);
        }

        public override void StartTweenAction(Hashtable tweenParams)
        {
            iTween.LookTo(_targetObject.Value, tweenParams);
        }
    }
}
