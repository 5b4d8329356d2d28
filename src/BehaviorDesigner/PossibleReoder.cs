/*
 * Condition checking whether the customer of the agent's current order could order again. It runs
 * the favorite-dish selector that DecisionOrderDish uses, with order.customer, and succeeds only
 * if a dish comes back.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// 再注文できるか確認
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("再注文できるか確認")]
    public class PossibleReoder : Conditional
    {
        public override TaskStatus OnUpdate()
        {
            OrderContractor contractor = GetComponent<OrderContractor>();
            if (contractor == null)
            {
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                return TaskStatus.Failure;
            }

            // Only the null check matters; the selected dish is not kept.
            var item = FavoriteCafeMenuDishSelector.Select(order.customer);

            if (item == null)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }

    }
}
