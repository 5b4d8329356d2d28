/*
 * Command that halts every iTween running on a chosen object and then lets the block carry on at
 * once.
 */
using UnityEngine;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    /// <summary>
    /// Stop command for removing the ITween component from an object.
    /// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "StopTween",
                 "iTween系の操作を停止させる。")]
    public class StopTween : Command
    {
        /// <summary>
        /// ターゲットとなるオブジェクト
        /// </summary>
        [Tooltip("ターゲットとなるオブジェクト")]
        public GameObjectData target = new GameObjectData ();
		
		public override void OnEnter ()
        {
            var targetGameObject = target.Value;
			// A missing target, or an object with no iTween component, is not treated as an error;
			// the command simply continues.
			if (targetGameObject == null)
            {
				Continue ();
				return;
			}

            var tween = targetGameObject.GetComponent<iTween> ();
			if (tween == null)
            {
				Continue ();
				return;
			}

            // Stops every tween on the object, not only those started by a particular command.
            iTween.Stop (targetGameObject);
			Continue ();
		}

		public override string GetSummary ()
        {
            return FungusIntegrationService.GetObjectName (target);
		}
	}
}
