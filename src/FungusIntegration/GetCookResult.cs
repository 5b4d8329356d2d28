/*
 * Copies the latest cook result from the CookActionParam singleton into an integer variable, logs
 * it, and continues the block.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/GameData",
                 "GetCookResult",
                 "作った料理の出来栄えを取得")]
    public class GetCookResult : Command
    {
        public IntegerData cookResult;

        public override void OnEnter()
        {
            cookResult.Value = CookActionParam.Instance.CookResult;
            Debug.Log("CookResult " + CookActionParam.Instance.CookResult);
            Continue();
        }
    }
}
