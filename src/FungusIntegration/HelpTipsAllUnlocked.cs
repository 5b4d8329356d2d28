/*
 * Debug command whose OnEnter alters nothing and only hands control on to the next command.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "HelpTipsAllUnlocked",
                 "全てのヘルプを開放する")]
    public class HelpTipsAllUnlocked : Command
    {
        public override void OnEnter()
        {
            Continue();
        }
    }
}
