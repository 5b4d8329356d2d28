/*
 * Debug command that asks the RecipeConditionRepository singleton to unlock every hidden flavour
 * through HiddenFlavorAllUnlock, then continues the block at once.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Debug",
                 "HiddenFlavorAllUnlocked",
                 "全ての隠し味を開放")]
    public class HiddenFlavorAllUnlocked : Command
    {
        public override void OnEnter()
        {
            SingletonMonoBehaviour<RecipeConditionRepository>.Instance.HiddenFlavorAllUnlock();
            Continue();
        }
    }
}
