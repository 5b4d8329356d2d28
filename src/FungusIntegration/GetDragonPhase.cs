/*
 * Copies the dragon's current growth phase, cast to int, into a Fungus integer variable and
 * continues; the summary flags a missing variable.
 */
using UnityEngine;
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/Dragon",
                 "GetDragonPhase",
                 "ドラゴンの成長段階を取得")]
    public class GetDragonPhase : Command
    {
        public IntegerData variable;

        public override void OnEnter()
        {
            variable.Value = (int)DragonStatus.Instance.CurrentDragonPhase;
            Continue();
        }

        public override string GetSummary()
        {
            // A null integerRef means no variable is bound, so the editor shows an error instead
            // of a description.
            if (variable.integerRef == null)
            {
                return "Error: 変数の指定がありません。";
            }

            return variable.GetDescription();
        }
    }

}
