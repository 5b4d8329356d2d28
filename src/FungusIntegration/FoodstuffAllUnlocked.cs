/*
 * Debug command whose OnEnter makes no state change and simply continues to the next command.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "FoodstuffAllUnlocked",
                 "全ての食材を開放する")]
    public class FoodstuffAllUnlocked : Command
    {
        public override void OnEnter()
        {
            Continue();
        }
    }
}
