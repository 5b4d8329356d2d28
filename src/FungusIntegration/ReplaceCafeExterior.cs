/*
 * Swaps the café exterior by passing the chosen CafeExterior to CafeExteriorSpawner.Replace, then
 * continues; the summary shows the exterior's name, or an error when none is set.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Field",
                 "ReplaceCafeExterior",
                 "カフェの外観を置き換える")]
    public class ReplaceCafeExterior : Command
    {
        public CafeExterior cafeExterior;

        public override void OnEnter()
        {
            CafeExteriorSpawner.Instance.Replace(cafeExterior);
            Continue();
        }

        public override string GetSummary()
        {
            if(cafeExterior == null)
            {
                return "Error: 外観の指定がありません。";
            }

            return cafeExterior.name;
        }
    }
}
