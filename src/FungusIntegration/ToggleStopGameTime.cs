/*
 * Debug command that pauses or resumes the game clock by flipping GameTimer's LocalTimeScale
 * between 0 and 1.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "ToggleStopGameTime",
                 "ゲーム時間の停止切り替え")]
    public class ToggleStopGameTime : Command
    {
        public override void OnEnter()
        {
            float scale = GameTimer.Instance.LocalTimeScale;
            // Mathf.Approximately treats only a scale near 1 as running, so that becomes 0; any
            // other value, such as 0 or 0.5, becomes 1.
            GameTimer.Instance.LocalTimeScale = Mathf.Approximately(scale, 1.0f) ? 0f : 1f;
            Continue();
        }
    }
}
