/*
 * Command that sets the target to a rotation taken from a Transform or an angle vector, then
 * tweens it back to its current rotation through iTween.RotateFrom. It has its own button colour
 * in the editor.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    /// <summary>
    /// 指定のTransformまたはrotationへ回転の後現在いちまで回転
    /// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "RotateFrom",
                 "指定のTransformまたはrotationへ回転の後現在いちまで回転")]
    public class RotateFrom : iTweenMoveCommandBase
    {
        /// <summary>
        /// 回転 (_toPositionとは競合する)
        /// </summary>
        public TransformData _fromTransform = new TransformData();

        /// <summary>
        /// 回転先の角度  (_toTransformは_に競合する)
        /// </summary>
        public Vector3Data _fromRotation = new Vector3Data();

        /// <summary>
        /// 普通の角度か、相対的な角度として受けるか
        /// </summary>
        public bool isLocal;

        public override void AddTweenParam(Hashtable tweenParams)
        {
            base.AddTweenParam(tweenParams);
            // AddRotation prefers the Transform when one is set and also writes the isLocal flag,
            // so adding another rotation or isLocal key here would make Hashtable.Add throw.
            AddRotation(tweenParams, _fromTransform, _fromRotation, isLocal);
        }

        public override void StartTweenAction(Hashtable tweenParams)
        {
            iTween.RotateFrom(_targetObject.Value, tweenParams);
        }

        /// <summary>
        /// ボタンの色を返す
        /// </summary>
        public override Color GetButtonColor()
        {
            // Orange colour shared with RotateTo, so both rotation commands look alike in the
            // editor.
            return new Color32(247, 150, 70, 255);
        }
    }
}
