/*
 * A Say command that speaks only when the last trade dialog ended with Yes, and otherwise passes
 * on to the next command.
 */
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN", "TradeYes", "物々交換(はい選択)")]
    public class TradeYes : Say
    {
        public override void OnEnter()
        {
            if (ConvesationTrade.result != ConvesationTrade.TradeResult.Yes)
            {
                Continue();
                return;
            }
            base.OnEnter();
        }
    }
}
