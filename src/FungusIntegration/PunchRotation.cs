/*
 * Command that applies a sudden rotational jolt sized by the inherited amount and lets
 * iTween.PunchRotation return the target to its starting rotation.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
	/// <summary>
	/// Punches the rotation of a GameObject over time.
	/// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "PunchRotation",
                 "回転に激しい力を加え、初期位置に戻す")]
	public class PunchRotation : iTweenShakeCommandBase  
    {
		public override void StartTweenAction (Hashtable tweenParams)
        {
            iTween.PunchRotation (_targetObject.Value, tweenParams);
		}
	}
}
