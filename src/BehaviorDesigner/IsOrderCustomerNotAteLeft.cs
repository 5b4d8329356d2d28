/*
 * Condition asking whether the customer left without eating, answered by the order's
 * IsOrderCustomerNotAteLeft flag.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// お客が食べずに帰った
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("お客が食べずに帰った")]
    public class IsOrderCustomerNotAteLeft : Conditional
    {
        public override TaskStatus OnUpdate()
        {
            OrderContractor contractor = GetComponent<OrderContractor>();
            if (contractor == null)
            {
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            // When the contractor holds no order, the check falls back to the last order recorded
            // in OrderHistory for this Npc's character on the current game day.
            if (order == null)
            {
                Npc npc = GetComponent<Npc>();
                order = SingletonMonoBehaviour<OrderHistory>.Instance.FindLastOrder(npc.character,SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Days);

                // Finding no order in either place counts as Success.
                if (order == null)
                {
                    return TaskStatus.Success;
                }
            }


            if (order.IsOrderCustomerNotAteLeft)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
