/*
 * Debug command that calls DebugNotTired on the shared DragonStatus instance and then continues
 * the block immediately.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "DragonNotTired",
                 "ドラゴンが疲労状態にならないようにする")]
    public class DragonNotTired : Command
    {
        public override void OnEnter()
        {
            DragonStatus.Instance.DebugNotTired();
            Continue();
        }
    }
}
