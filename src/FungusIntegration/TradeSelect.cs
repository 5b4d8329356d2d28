/*
 * Asks the player in a pausing yes/no dialog whether to trade a dish for the current daily
 * conversation block's trade recipe. The coroutine looks up the dish with PresentItemService and
 * builds localized prompt and answer texts. It then waits frame by frame until the dialog callback
 * fires. The choice is stored in the static ConvesationTrade.result, which TradeYes and TradeNo
 * read afterwards.
 */
using System;
using System.Collections;
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN", "TradeSelect", "物々交換")]
    public class TradeSelect : Command
    {
        private static readonly string EventTextID = "NpcTrade_01";
        private static readonly string ResponseYes = "DialogResponse_01";
        private static readonly string ResponseNo  = "DialogResponse_02";

        public override void OnEnter()
        {
            // Continue is not called here; the coroutine calls it once the trade is settled, so
            // the block waits meanwhile.
            StartCoroutine(DoTrade());
        }

        private IEnumerator DoTrade()
        {
            DailyConversationBlock block = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetDailyConversationBlock();
            ItemDataDish itemDataDish = SingletonMonoBehaviour<PresentItemService>.Instance.FindMostLowRankDish(block.tradeDishRecipe);
            if (itemDataDish == null)
            {
                // With no dish to give, the result is Shortage, so neither TradeYes nor TradeNo
                // speaks.
                ConvesationTrade.result = ConvesationTrade.TradeResult.Shortage;
                Continue();
                yield break;
            }

            // 交換するか尋ねる
            LocalizedTextPath textPath = SingletonMonoBehaviour<ConversationEnviroment>.Instance.eventNpc;
            LocalizedTextReference textRef = new LocalizedTextReference(textPath, EventTextID);
            string format = LocalizedTextRepository.Find(new LocalizedTextReference(textPath, EventTextID));
            // The dish's localized name fills the prompt's format placeholder.
            string msg = string.Format(format, itemDataDish.GetLocalizedName());
            string yes = LocalizedTextRepository.Find(new LocalizedTextReference(textPath, ResponseYes));
            string no = LocalizedTextRepository.Find(new LocalizedTextReference(textPath, ResponseNo));
            bool isDialogFinished = false;
            Action<int> callback = new Action<int>((index) =>
            {
                // Index 0 is the yes button and index 1 the no button, following the order yes, no
                // passed to the dialog. On yes the dish is delivered right away inside the
                // callback. Any other index leaves the result unchanged but still ends the wait.
                if (index == 0)
                {
                    ConvesationTrade.result = ConvesationTrade.TradeResult.Yes;
                    SingletonMonoBehaviour<PresentItemService>.Instance.DeliverDish(itemDataDish);
                }
                else if (index == 1)
                {
                    ConvesationTrade.result = ConvesationTrade.TradeResult.No;
                }
                isDialogFinished = true;
            });
            // The game stays paused for the whole dialog and resumes only after the callback sets
            // isDialogFinished.
            SingletonMonoBehaviour<PauseManager>.Instance.Pause();
            SingletonMonoBehaviour<DialogueManager>.Instance.CreateHorizontalDialog(msg, yes, no, 1, callback, Vector3.zero, DialogueManager.Timing.NoWait);
            while (!isDialogFinished)
            {
                yield return null;
            }

            SingletonMonoBehaviour<PauseManager>.Instance.Resume();
            Continue();
        }
    }
}
