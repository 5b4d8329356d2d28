/*
 * Removes the food of the current order's dish model by passing dishAteState to
 * Order.DespawnDishOnly, after the same contractor and order checks as DespawnOrderDish.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{

    /// <summary>
    /// オーダーされた料理を皿を残し削除
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("オーダーされた料理を皿を残し削除")]
    public class DespawnOrderDishOnly : Action
    {

        /// <summary>
        /// State passed unchanged to Order.DespawnDishOnly; nothing here reads it.
        /// </summary>
        public NpcState dishAteState;


        OrderContractor contractor = null;

        public override void OnStart()
        {
            contractor = GetComponent<OrderContractor>();
        }

        public override TaskStatus OnUpdate()
        {
            if (contractor == null)
            {
                Debug.LogError("DespawnOrderDish contractor is null");
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                Debug.LogError("DespawnOrderDish oder not find");
                return TaskStatus.Failure;
            }

            // With no dish model there is nothing to remove, so this path reports Success rather
            // than Failure, as DespawnOrderDish does.
            if (order.GetDishModel() == null)
            {
                return TaskStatus.Success;
            }

            order.DespawnDishOnly(dishAteState);

            return TaskStatus.Success;
        }
    }
}
