/*
 * Picks a conversation block from today's most eaten dish. It walks the order history back from
 * the newest entry, counting AteDish orders per recipe and summing their evaluation points, and
 * stops at the first order served on an earlier day. The dish's average point must be judged good
 * and its count must reach the first threshold. If both hold, the recipe is stored in
 * ConversationParameter for dialogue text and one entry of conversations is passed to AddSelect.
 */
using System.Collections.Generic;
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionMostAteDish", "今日出した料理")]
    public class SelectionMostAteDish : DailySelectionBase
    {
        [System.Serializable]
        public struct StaffMostAteDishConversation
        {
            public string blockName;
            /// <summary>
            /// Inclusive lower bound on the count of today's orders for this entry; the selection
            /// loop treats the list as sorted by this value in ascending order.
            /// </summary>
            public int orderCountOver;
        }

        public List<StaffMostAteDishConversation> conversations;

        private class AteDishCounter
        {
            public Recipe recipe;
            public int count;
            public float evaluationPoint;
        }

        public override void OnEnter()
        {
            if (SingletonMonoBehaviour<OrderHistory>.Instance.Count <= 0)
            {
                Continue();
                return;
            }

            if (conversations == null)
            {
                Continue();
                return;
            }

            OrderHistory repository = SingletonMonoBehaviour<OrderHistory>.Instance;
            Dictionary<Recipe, AteDishCounter> counterDictionary = new Dictionary<Recipe, AteDishCounter>();
            AteDishCounter mostDish = null;

            int today = SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Days;
            // Walking from newest to oldest lets the loop break at the first order from another
            // day, which relies on the history being appended in serve order.
            for (int i = repository.Count - 1; i >= 0; i--)
            {
                Order order = repository[i];
                if (order.serveTime.Days != today)
                    break;
                if (order.result != Order.OrderResult.AteDish)
                    continue;

                AteDishCounter counter;
                if (counterDictionary.TryGetValue(order.ateDish.Recipe, out counter))
                {
                    counter.count++;
                    counter.evaluationPoint += order.evaluatedPoint;
                }
                else
                {
                    counter = new AteDishCounter();
                    counter.recipe = order.ateDish.Recipe;
                    counter.count = 1;
                    counter.evaluationPoint = order.evaluatedPoint;
                    counterDictionary.Add(order.ateDish.Recipe, counter);
                }

                // Only a strictly larger count replaces the leader, so on a tie the recipe that
                // reached that count first in the backward walk wins.
                if (mostDish == null)
                    mostDish = counter;
                else if (mostDish.count < counter.count)
                    mostDish = counter;
            }

            if (mostDish == null)
            {
                Continue();
                return;
            }

            // The cast applies to the sum before the integer division, so 250.7 points over 3
            // orders becomes 250 / 3 = 83.
            Evaluation eval = SingletonMonoBehaviour<OrderEvaluator>.Instance.Evaluate((int)mostDish.evaluationPoint / mostDish.count);
            if (!eval.good)
            {
                Continue();
                return;
            }

            int num = mostDish.count;
            // conversations[0] is read without a count check, so the list must hold at least one
            // entry.
            if (num < conversations[0].orderCountOver)
            {
                Continue();
                return;
            }

            SingletonMonoBehaviour<ConversationParameter>.Instance.dishNameRecipe = mostDish.recipe;

            // Entry i-1 is chosen when its threshold is at most num and the next threshold is
            // above num. With thresholds 2, 5 and 10, num 6 chooses the entry for 5, and num 12
            // falls through to the last entry.
            for (int i = 1; i < conversations.Count; i++)
            {
                StaffMostAteDishConversation pre = conversations[i - 1];
                if (pre.orderCountOver <= num && num < conversations[i].orderCountOver)
                {
                    AddSelect(conversations[i - 1].blockName);
                    Continue();
                    return;
                }
            }

            AddSelect(conversations[conversations.Count - 1].blockName);
            Continue();
        }
    }
}
