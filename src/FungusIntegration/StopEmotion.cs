/*
 * Asks ConversationService.StopEmotion to stop the emotion effect on the bound target and
 * continues right away without waiting; a null target is only logged.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Emotion",
                 "StopEmotion",
                 "感情表現を停止")]
    public class StopEmotion : Command
    {
        [Tooltip("ターゲット")]
        public GameObjectData target;

        public override void OnEnter()
        {
            if (target.Value == null)
            {
                Debug.Log("Emotion target is null");
                Continue();
                return;
            }

            ConversationService.StopEmotion(target.Value);
            Continue();
        }

        public override string GetSummary()
        {
            if (target.Value == null)
            {
                return "Error: target is null";
            }

            // The summary uses the shared parent-dot-name format so the target can be identified
            // in the flowchart editor.
            return FungusIntegrationService.GetObjectName(target);
        }
    }
}
