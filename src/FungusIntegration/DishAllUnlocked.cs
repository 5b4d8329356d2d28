/*
 * Debug command whose OnEnter changes no game state and only hands control to the next command.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "DishAllUnlocked",
                 "全ての料理を開放する")]
    public class DishAllUnlocked : Command
    {
        public override void OnEnter()
        {
            Continue();
        }
    }
}
