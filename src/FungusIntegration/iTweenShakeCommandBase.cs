/*
 * Base for shake and punch commands that adds the per-axis amount vector to the shared tween
 * parameters before the subclass starts its iTween call.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    public abstract class iTweenShakeCommandBase : iTweenMoveCommandBase
    { 
        public Vector3Data amount = new Vector3Data();
		
		public override void AddTweenParam (Hashtable tweenParams)
        {
            base.AddTweenParam(tweenParams);
            tweenParams.Add("amount", amount.Value);
		}
	}
}
