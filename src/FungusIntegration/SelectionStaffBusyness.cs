/*
 * Picks a block by how busy the speaking staff member's side is. The speaker needs a StaffEntity
 * and an OrderContractor that currently holds an order. Pending orders are then counted across the
 * chef lists or the waiter lists, depending on whether StaffConditionRepository marks this staff
 * as a chef. The first configured entry whose limit exceeds that count adds its block.
 */
using System.Collections.Generic;
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN/DailyConversation", "SelectionStaffBusyness", "店員の忙しさ")]
    public class SelectionStaffBusyness : DailySelectionBase
    {
        [System.Serializable]
        public struct StaffBusynessConversation
        {
            public string BlockName;
            /// <summary>
            /// Exclusive upper limit on the order count; a negative value is treated as no limit.
            /// </summary>
            public int orderCountLess;
        }

        public List<StaffBusynessConversation> conversations = new List<StaffBusynessConversation>();

        public override void OnEnter()
        {
            GameObject speaker = SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject();
            StaffEntity staff = speaker != null ? speaker.GetComponent<StaffEntity>() : null;
            OrderContractor contractor = speaker != null ? speaker.GetComponent<OrderContractor>() : null;

            if (staff == null)
            {
                Continue();
                return;
            }

            if (contractor == null)
            {
                Continue();
                return;
            }

            Order order = contractor.FindOrder();
            if (order == null)
            {
                Continue();
                return;
            }

            int count = GetOrderCount(SingletonMonoBehaviour<StaffConditionRepository>.Instance.IsChef(staff.staff));

            // Entries are tried in list order and the first match wins, so smaller limits belong
            // earlier. With limits 3, 6 and -1, a count of 4 picks the second entry and a count of
            // 9 falls to the unlimited one.
            foreach (var cond in conversations)
            {
                // An entry with an empty block name is skipped and does not count as a match.
                if (string.IsNullOrEmpty(cond.BlockName))
                    continue;

                int less = cond.orderCountLess < 0 ? int.MaxValue : cond.orderCountLess;
                if (count < less)
                {
                    AddSelect(cond.BlockName);
                    Continue();
                    return;
                }
            }

            Continue();
            return;
        }

        /// <summary>
        /// スタッフの未調理オーダー数を返します。
        /// </summary>
        /// <param name="chef">trueでシェフ、falseでウェイター</param>
        private int GetOrderCount(bool chef)
        {
            List<OrderList> lists = SingletonMonoBehaviour<OrderRepository>.Instance.GetOrderLists();
            int result = 0;
            // Each OrderList's chef flag decides which side its orders count toward, and list
            // sizes are summed; two chef lists holding 2 and 3 orders give 5.
            if (chef)
            {
                foreach (OrderList list in lists)
                {
                    if (list.chef)
                        result += list.List.Count;
                }
            }
            else
            {
                foreach (OrderList list in lists)
                {
                    if (!list.chef)
                        result += list.List.Count;
                }
            }

            return result;
        }
    }
}
