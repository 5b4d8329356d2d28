/*
 * Command that shakes the target's position randomly by up to the inherited amount for the
 * configured time, using iTween.ShakePosition.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
	/// <summary>
	/// 揺らし
	/// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "ShakePosition",
                 "揺らし")]
	public class ShakePosition : iTweenShakeCommandBase  
    {
		public override void StartTweenAction (Hashtable tweenParams)
        {
            iTween.ShakePosition (_targetObject.Value, tweenParams);
		}
	}
}
