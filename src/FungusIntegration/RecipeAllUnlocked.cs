/*
 * Debug command whose OnEnter makes no state change and passes control straight to the next
 * command in the block.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "RecipeAllUnlocked",
                 "全てのレシピを開放する")]
    public class RecipeAllUnlocked : Command
    {
        public bool available = true;

        public override void OnEnter()
        {
            Continue();
        }
    }
}
