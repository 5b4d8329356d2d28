/*
 * Debug command that calls GameTimeResetter.Reset with targetHours and a second argument of 0,
 * then continues the block.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "ResetGameTime",
                 "指定のゲーム時間にリセットする")]
    public class ResetGameTime : Command
    {
        public int targetHours = 6;

        public override void OnEnter()
        {
            GameTimeResetter.Reset(targetHours, 0);
            Continue();
        }
    }
}
