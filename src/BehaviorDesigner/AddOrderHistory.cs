/*
 * Behavior Designer action that copies the agent's current order into the OrderHistory singleton.
 * OnStart caches the OrderContractor once each time the task starts. OnUpdate then fails with a
 * logged error when either the contractor or its order is missing, and succeeds once the order has
 * been added.
 */
using System;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace BRIMELIN.BehaviorDesigner
{
    [TaskCategory("BRIMELIN")]
    [TaskDescription("オーダーヒストリに追加")]
    public class AddOrderHistory : Action {

        /// <summary>
        /// Cached in OnStart and stays null when the agent has no OrderContractor, which OnUpdate
        /// turns into Failure.
        /// </summary>
        private OrderContractor contractor = null;

		public override void OnStart() {
            contractor = GetComponent<OrderContractor>();
        }

        public override TaskStatus OnUpdate()
        {
            if ( contractor == null ) {
                Debug.LogError("AddOrderHistory contractor is null");
                return TaskStatus.Failure;
            }
            
            Order order = contractor.FindOrder();
            if ( order == null ) {
                Debug.LogError("AddOrderHistory oder not Created");
                return TaskStatus.Failure;
            }

            SingletonMonoBehaviour<OrderHistory>.Instance.Add(order);

            return TaskStatus.Success;
        }
    }
}
