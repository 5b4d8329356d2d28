/*
 * Debug command that delegates to DragonStatus.Instance.DebugDragonBred and then continues the
 * block immediately, without waiting.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "DragonBred",
                 "ドラゴンのパラメータを最大にする")]
    public class DragonBred : Command
    {
        public override void OnEnter()
        {
            DragonStatus.Instance.DebugDragonBred();
            Continue();
        }
    }
}
