/*
 * Command that gives the target a sudden positional push of the inherited amount, which
 * iTween.PunchPosition then settles back to the starting position.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
	/// <summary>
	/// Punches the position of an object.
	/// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "PunchPosition",
                 "位置に激しい力を加え、初期位置に戻す")]
	public class PunchPosition : iTweenShakeCommandBase  
    {
		public override void StartTweenAction (Hashtable tweenParams)
        {
            iTween.PunchPosition (_targetObject.Value, tweenParams);
		}
	}
}
