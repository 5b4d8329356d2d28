/*
 * Command that applies a sudden scale impulse sized by the inherited amount, after which
 * iTween.PunchScale brings the target back to its starting scale.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
	/// <summary>
	/// Punches the scale of an object.
	/// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "PunchScale",
                 "スケール激しい力を加え、初期位置に戻す")]
	public class PunchScale : iTweenShakeCommandBase  
    {
		public override void StartTweenAction (Hashtable tweenParams)
        {
            iTween.PunchScale (_targetObject.Value, tweenParams);
		}
	}
}
