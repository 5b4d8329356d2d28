/*
 * Fetches a GameObject tied to the agent's current order, as picked by the inspector-set type, and
 * stores it in a shared variable. The contractor is looked up on every update rather than cached.
 * The task fails when there is no contractor or order, or when the customer object is missing. It
 * also fails when no last-taken character object exists and the player was not the last taker. The
 * other cases succeed even with a null result.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{

    /// <summary>
    /// オーダーに関連するオブジェクト取得
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("オーダーに関連するオブジェクト取得")]
    public class GetOrderObject : Action
    {
        public enum ObjectType
        {
            //注文した人
            Customer,
            //相談ポイント
            ConversationPoint,
            //座席
            Seat,
            //料理モデル
            DishMode,
            //特に指定のないアクションを取った最後の人
            LastTakenCharacter,
            //配膳ミスした場所
            //ただし、LDCではオーダーに番号がついておらず
            //ミスした配膳が来るのはミスしたオーダーのお客のみ配膳ミスした場所はかならずそのお客の相談ポイント
            //対外的にはオーダー番号が書かれているとか
            MisstakeServe,
        }


        public ObjectType type;

        public SharedGameObject result;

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

            // This local hides the agent's gameObject property, which is why the Seat case writes
            // this.gameObject to get the agent's name.
            GameObject gameObject = null;
            switch (type)
            {
                case ObjectType.Customer:
                    gameObject = order.GetCustomerGameObject();
                    if (gameObject == null)
                    {
                        return TaskStatus.Failure;
                    }
                    break;

                case ObjectType.ConversationPoint:
                    gameObject = order.ConversationPosition();
                    if (gameObject == null)
                    {
                        Debug.LogWarning("OwnerConversationPoint is null");
                    }
                    break;

                // Logs an error naming GetOrderSeatOccupier as the replacement on every run, yet
                // still returns the seat navigation point's object when there is one.
                case ObjectType.Seat:
                    Debug.LogError("GetOrderObject Seat 廃止されました。オーダー座席の占領者を得るには GetOrderSeatOccpiner に置き換えてください。" + this.gameObject.name);
                    if(order.GetSeatNavigationPoint() != null)
                        gameObject = order.GetSeatNavigationPoint().GetGameObject();
                    break;
                case ObjectType.DishMode:
                    gameObject = order.GetDishModel();
                    break;
                case ObjectType.LastTakenCharacter:
                    gameObject = order.GetLastTakenCharacterObject();
                    if (gameObject == null)
                    {
                        // When the player was the last taker there is no character object, so the
                        // PlayableCafeWorks singleton's GameObject is returned instead.
                        if (order.isLastTakenPlayer)
                        {
                            gameObject = SingletonMonoBehaviour<PlayableCafeWorks>.Instance.gameObject;
                        }
                        else
                        {
                            Debug.LogWarning("LastTakenCharacter is null");
                            return TaskStatus.Failure;
                        }
                    }
                    break;
                case ObjectType.MisstakeServe:
                    Debug.LogWarning("TODO 配膳ミス時の場所取得 要修正");
                    //今は問答無用で探している
                    var misstakeServePoint = SingletonMonoBehaviour<NpcSystem>.Instance.FindMisstakeSaveSeat(order);
                    // Returns the object of the point NpcSystem finds for this order's serving
                    // mistake; the MisstakeServe enum comment explains why that is the customer's
                    // conversation point.
                    gameObject = misstakeServePoint.GetGameObject();
                    break;
            }

            result.Value = gameObject;
            return TaskStatus.Success;
        }
    }
}
