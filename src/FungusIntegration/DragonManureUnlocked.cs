/*
 * Debug command whose OnEnter leaves game state alone and passes straight on to the next command.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "DragonManureUnlocked",
                 "ドラゴン肥料を取得する")]
    public class DragonManureUnlocked : Command
    {
        public override void OnEnter()
        {
            Continue();
        }
    }
}
