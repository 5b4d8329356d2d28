/*
 * Command that jitters the target's scale by up to the inherited amount over the configured time
 * using iTween.ShakeScale.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
	/// <summary>
	/// Shakes the scale of an object.
	/// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "ShakeScale",
                 "震えた拡大と縮小")]
	public class ShakeScale : iTweenShakeCommandBase
    {
		public override void StartTweenAction (Hashtable tweenParams)
        {
			iTween.ShakeScale (_targetObject.Value, tweenParams);
		}
	}
}
