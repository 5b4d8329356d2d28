/*
 * Action that creates an order for a seated customer and hands it to the agent's OrderContractor.
 * The contractor is cached in OnStart. OnUpdate reads the agent's ConversationActor and Occupier,
 * asks the OrderRepository singleton for a fresh order, and fills in the customer character and
 * the occupied navigation point as the seat before storing the order with SetOrder.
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
    [TaskDescription("オーダー作成")]
    public class CreateOrder : Action {

        private OrderContractor contractor = null;
        
        public override void OnStart() {
            contractor = GetComponent<OrderContractor>();
        }

        public override TaskStatus OnUpdate()
        {
            ConversationActor conversationActor = gameObject.GetComponent<ConversationActor>();
            Occupier occupier = gameObject.GetComponent<Occupier>();
            Seat seat = occupier.occupiablePoint.option as Seat;

            if ( contractor == null ) {
                Debug.LogWarning("CreateOrder contractor is null");
                return TaskStatus.Failure;
            }       
            // Refuses to create a second order while the contractor still holds one, so running
            // the task twice fails instead of replacing the first order.
            if ( contractor.FindOrder() != null ) {
                Debug.LogWarning("CreateOrder order already created");
                return TaskStatus.Failure;
            }

            Order order = SingletonMonoBehaviour<OrderRepository>.Instance.CreateOrder();
            order.customer = conversationActor.character;
            order.SetSeatNavigationPoint(occupier.occupiablePoint);
            contractor.SetOrder(order, false);
            return TaskStatus.Success;
        }
    }
}
