/*
 * Turns the ordered dish into the dish actually served. The staff member's last recorded operation
 * and the order's orderDish go to the cooking service, and the cooked result becomes
 * order.serveDish. A null result marks the order as short of ingredients, a flag that
 * ServedDishToCustomer checks later.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// 配膳料理を確定する
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("配膳料理を確定する")]
    public class DecisionServeDish : Action
    {
        OrderContractor contractor = null;
        StaffEntity staff = null;

        public override void OnStart()
        {
            contractor = GetComponent<OrderContractor>();
            staff = GetComponent<StaffEntity>();
        }

        public override TaskStatus OnUpdate()
        {
            if (contractor == null)
            {
                Debug.LogError("DecisionServeDish contractor is null");
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                Debug.LogError("DecisionServeDish order not Created");
                return TaskStatus.Failure;
            }
            if (order.orderDish == null)
            {
                Debug.LogError("DecisionServeDish orderDish is null");
                return TaskStatus.Failure;
            }
            var condition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staff.staff);
            if (condition.LastOperation == null)
            {
                Debug.LogError("DecisionServeDish LastOperation is null");
                return TaskStatus.Failure;
            }

            //料理を作る
            var cooking = SingletonMonoBehaviour<CookingServiceChef>.Instance.DoCookingOperation(condition.LastOperation.orderModify, order.orderDish);
            // A null cooking result is the shortage case: the flag is set, the task fails, and
            // serveDish keeps its previous value.
            if (cooking == null)
            {
                //材料不足
                order.foodStuffsShortage = true;
                return TaskStatus.Failure;
            }

            // Clearing the flag on success matters after an earlier shortage, because
            // ServedDishToCustomer fails while the flag is true.
            order.foodStuffsShortage = false;

            order.serveDish = cooking;

            return TaskStatus.Success;
        }
    }
}
