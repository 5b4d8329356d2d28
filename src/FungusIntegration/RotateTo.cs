/*
 * Command that tweens the target to a rotation taken from a Transform or an angle vector via
 * iTween.RotateTo.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    /// <summary>
    /// 指定のTransformまたはPositionの方向へ回転
    /// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "RotateTo",
                 "指定のTransformまたはPositionの方向へ回転")]
    public class RotateTo : iTweenMoveCommandBase
    {
        /// <summary>
        /// 回転 (_toPositionとは競合する)
        /// </summary>
        public TransformData _toTransform = new TransformData();

        /// <summary>
        /// 回転先の角度  (_toTransformは_に競合する)
        /// </summary>
        public Vector3Data _toRotation = new Vector3Data();

        /// <summary>
        /// 普通の角度か、相対的な角度として受けるか
        /// </summary>
        public bool isLocal;

        public override void AddTweenParam(Hashtable tweenParams)
        {
            base.AddTweenParam(tweenParams);
            // When _toTransform holds a Transform it is passed instead of the angles; isLocal is
            // added alongside either choice.
            AddRotation(tweenParams, _toTransform, _toRotation, isLocal);
        }

        public override void StartTweenAction(Hashtable tweenParams)
        {
            iTween.RotateTo(_targetObject.Value, tweenParams);
        }

        /// <summary>
        /// ボタンの色を返す
        /// </summary>
        public override Color GetButtonColor()
        {
            // Same colour as RotateFrom, so both rotation commands look alike in the editor.
            return new Color32(247, 150, 70, 255);
        }
    }
}
