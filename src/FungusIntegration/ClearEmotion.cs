/*
 * Immediately removes the emotion effect on a target object through
 * ConversationService.ClearEmotion. A missing target is logged and skipped.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Emotion",
                 "ClearEmotion",
                 "感情表現をクリア(即座に消える)")]
    public class ClearEmotion : Command
    {
        [Tooltip("ターゲット")]
        public GameObjectData target;

        public override void OnEnter()
        {
            // Continue is called on both paths, so a null target never stalls the block.
            if (target.Value == null)
            {
                Debug.Log("Emotion target is null");
                Continue();
                return;
            }

            ConversationService.ClearEmotion(target.Value);
            Continue();
        }

        public override string GetSummary()
        {
            if (target.Value == null)
            {
                return "Error: target is null";
            }

            return FungusIntegrationService.GetObjectName(target);
        }
    }
}
