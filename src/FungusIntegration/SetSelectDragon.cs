/*
 * Command whose OnEnter changes nothing and passes control straight on to the next command in the
 * block.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/GameData",
                 "SetSelectDragon",
                 "内部では動作を切っている 削除予定")]
    public class SetSelectDragon : Command
    {
        public IntegerData selectIdx;

        public override void OnEnter()
        {
            Continue();
        }
    }
}
