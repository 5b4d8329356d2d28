/*
 * Debug command that toggles the head and neck equipment slots on the shared DragonStatus
 * singleton between -1 and 0, then continues the block.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "DebugDragonEquipment",
                 "ドラゴンの装飾品を切り替える")]
    public class DebugDragonEquipment : Command
    {
        public override void OnEnter()
        {
            DragonStatus dragonStatus = DragonStatus.Instance;
            // Each slot is toggled on its own: a slot at -1 becomes 0, and any other value, not
            // only 0, becomes -1.
            if (dragonStatus.CurrentHeadEquipment == -1)
            {
                dragonStatus.CurrentHeadEquipment = 0;
            }
            else
            {
                dragonStatus.CurrentHeadEquipment = -1;
            }

            if (dragonStatus.CurrentNeckEquipment == -1)
            {
                dragonStatus.CurrentNeckEquipment = 0;
            }
            else
            {
                dragonStatus.CurrentNeckEquipment = -1;
            }
            Continue();
        }
    }
}
