/*
 * Records that the dish reached the customer: stamps serveTime with the current game time and
 * stores a clone of serveDish as ateDish.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// お客に配膳された(配膳時間をセット)
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("お客に配膳された(配膳時間をセット)")]
    public class ServedDishToCustomer : Action
    {
        OrderContractor contractor = null;

        public override void OnStart()
        {
            contractor = GetComponent<OrderContractor>();
        }

        public override TaskStatus OnUpdate()
        {
            if (contractor == null)
            {
                Debug.LogError("ServedDishToCustomer contractor is null");
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                Debug.LogError("ServedDishToCustomer oder not Created");
                return TaskStatus.Failure;
            }

            // The shortage flag set by DecisionServeDish makes this fail before either field is
            // written, so an uncooked dish is not recorded as served.
            if (order.foodStuffsShortage)
            {
                return TaskStatus.Failure;
            }

            order.serveTime = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);

            order.ateDish = (Dish)order.serveDish.Clone();

            return TaskStatus.Success;
        }
    }
}
