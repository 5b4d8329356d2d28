/*
 * A Say command that shows its line only when the last trade dialog ended with No; otherwise it
 * goes straight to the next command.
 */
using Fungus;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN", "TradeNo", "物々交換(いいえ選択)")]
    public class TradeNo : Say
    {
        public override void OnEnter()
        {
            if (ConvesationTrade.result != ConvesationTrade.TradeResult.No)
            {
                Continue();
                return;
            }
            base.OnEnter();
        }
    }
}
