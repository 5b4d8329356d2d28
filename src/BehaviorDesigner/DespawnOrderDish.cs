/*
 * Removes the dish model spawned for the contractor's current order and returns it to the
 * configured dishPool.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{

    /// <summary>
    /// オーダーされた料理を削除する
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("オーダーされた料理を削除する")]
    public class DespawnOrderDish : Action
    {
        /// <summary>
        /// Pool handed to Order.DespawnDishModel when the model is removed.
        /// </summary>
        public NpcPool dishPool;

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

            // With no model there is nothing to remove, so the task succeeds whether or not a
            // model was ever spawned.
            if (order.GetDishModel() == null)
            {
                return TaskStatus.Success;
            }

            order.DespawnDishModel(dishPool);

            return TaskStatus.Success;
        }
    }
}
