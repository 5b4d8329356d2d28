/*
 * Debug command that steps the dragon's current body colour index forward by one, wrapping at 20,
 * and sets the next colour to match.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "DebugDragonRecoloring",
                 "ドラゴンの体色を変更する")]
    public class DebugDragonRecoloring : Command
    {
        public override void OnEnter()
        {
            DragonStatus dragonStatus = DragonStatus.Instance;
            dragonStatus.CurrentBodyColor++;
            // Example: 19 increments to 20 and resets to 0, so the index cycles through 0 to 19.
            if(dragonStatus.CurrentBodyColor >= 20)
            {
                dragonStatus.CurrentBodyColor = 0;
            }
            dragonStatus.NextBodyColor = dragonStatus.CurrentBodyColor;
            Continue();
        }
    }
}
