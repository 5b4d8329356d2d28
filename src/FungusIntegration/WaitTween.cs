/*
 * Command that holds the block until the chosen object has no iTween component left, checking once
 * per frame. It continues immediately when there is nothing to wait for.
 */
using UnityEngine;
using System.Collections;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    /// <summary>
    /// Waits until all iTween operations on an object have finished.
    /// </summary>
    [CommandInfo("BRIMELIN/iTween",
                 "WaitTween",
                 "iTween系の操作が全て完了するまで待つ")]
    public class WaitTween : Command
    {
        /// <summary>
        /// ターゲットとなるオブジェクト
        /// </summary>
        [Tooltip("ターゲットとなるオブジェクト")]
        public GameObjectData target = new GameObjectData();

        public override void OnEnter()
        {
            var targetGameObject = target.Value;
            if (targetGameObject == null)
            {
                Continue();
                return;
            }

            var tween = targetGameObject.GetComponent<iTween>();
            if (tween == null)
            {
                Continue();
                return;
            }

            // Waiting runs in a coroutine, so OnEnter returns without continuing and Continue is
            // called only from Wait.
            StartCoroutine(Wait());
        }

        private IEnumerator Wait()
        {
            // Polls every frame; the loop ends once no iTween component remains on the target.
            while (target.Value.GetComponent<iTween>() != null)
            {
                yield return null;
            }
            Continue();
        }

        public override string GetSummary()
        {
            return FungusIntegrationService.GetObjectName(target);
        }
    }
}
