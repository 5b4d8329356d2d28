/*
 * Resolves a navigation point related to the agent's current order and writes it to a shared
 * variable for later tasks. The type set in the inspector chooses one of three points: the seat's
 * conversation point, the seat's own navigation point, or the conversation point of the seat
 * NpcSystem finds for a serving mistake. Without a contractor or an order the task fails. Once an
 * order is found it succeeds, even when the chosen point is null.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// オーダーからのナビゲーションポイント取得,オーダーを保持してないと失敗する
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("オーダーからのナビゲーションポイント取得,オーダーを保持してないと失敗する")]
    public class GetOrderNavigatonPoint : Action
    {
        /// <summary>
        /// Selects which point OnUpdate resolves. Seat uses Order.GetSeatNavigationPoint rather
        /// than a field of the Seat object.
        /// </summary>
        public enum ObjectType
        {
            //相談ポイント
            ConversationPoint,
            //座席
            Seat,
            //配膳ミスした相手のオブジェクト
            MisstakeServeConversationPoint,
        }

        public ObjectType type;

        public SharedNpcNavigationPoint result;

        OrderContractor contractor = null;

        public GetOrderNavigatonPoint()
        {

        }

        public override void OnStart()
        {
            contractor = GetComponent<OrderContractor>();
            if(contractor == null)
            {
                Debug.LogError("contractor is null");
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (contractor == null)
            {
                Debug.LogError("contractor is null");
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                var npc = gameObject.GetComponent<Npc>();
                // The log shows the object name and, when an Npc component exists, its current
                // state name, so the agent that ran without an order can be identified.
                Debug.LogErrorFormat("OrderContractor::order is null. {0} {1}", gameObject.name, (npc != null)? npc.state.name : "NoneNpc");
                return TaskStatus.Failure;
            }

            NpcNavigationPoint point = null;
            switch (type)
            {
                case ObjectType.ConversationPoint:
                    Seat seat = order.GetSeat();
                    point = seat.conversationPoint;
                    // A missing conversation point only logs a warning; result is still set, to
                    // null, and the task succeeds.
                    if (point == null)
                    {
                        Debug.LogWarning("OwnerConversationPoint is null");
                    }
                    break;

                case ObjectType.Seat:
                    point = order.GetSeatNavigationPoint();
                    break;
                case ObjectType.MisstakeServeConversationPoint:
                    var misstakeSeat = SingletonMonoBehaviour<NpcSystem>.Instance.FindMisstakeSaveSeat(order);
                    var seatOption = misstakeSeat.option as Seat;
                    point = seatOption.conversationPoint;
                    break;
            }

            result.Value = point;
            return TaskStatus.Success;
        }
    }
}
