/*
 * Command that shakes the target's rotation by up to the inherited amount per axis through
 * iTween.ShakeRotation, with the shared timing and animation options.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
	/// <summary>
	/// Shakes the rotation of a GameObject.
	/// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "ShakeRotation",
                 "震えた回転")]
	public class ShakeRotation : iTweenShakeCommandBase  
    {
		public override void StartTweenAction (Hashtable tweenParams)
        {
            iTween.ShakeRotation (_targetObject.Value, tweenParams);
		}
	}
}
