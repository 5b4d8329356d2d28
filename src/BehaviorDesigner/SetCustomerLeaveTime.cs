/*
 * Stamps the agent's current order with the game time at which the customer left the seat.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{

    /// <summary>
    /// お客が席を離れた時間をセット
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("お客が席を離れた時間をセット")]
    public class SetCustomerLeaveTime : Action
    {
        public SetCustomerLeaveTime()
        {

        }

        public override TaskStatus OnUpdate()
        {
            OrderContractor contractor = GetComponent<OrderContractor>();
            if (contractor == null)
            {
                Debug.LogError("SetOrderResult contractor is null." + gameObject.name);
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                Debug.LogError("SetOrderResult order is null." + gameObject.name);
                return TaskStatus.Failure;
            }
            // The stamp is a new GameTime built from the timer's current value. Without a
            // contractor or an order the task fails, logs the agent's name, and leaves leaveTime
            // unchanged.
            order.leaveTime = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
            return TaskStatus.Success;
        }

    }
}
