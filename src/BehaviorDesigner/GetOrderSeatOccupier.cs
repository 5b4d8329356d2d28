/*
 * Finds who occupies the seat navigation point of the agent's current order, using the
 * OccupiablePointConditionRepository. It writes that occupier's GameObject, or null, to a shared
 * variable.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN.BehaviorDesigner
{

    /// <summary>
    /// オーダー座席を占領しているオブジェクトを取得する。
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("オーダー座席を占領しているオブジェクトを取得する。")]
    public class GetOrderSeatOccupier : Action
    {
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



            var occupiable = order.GetSeatNavigationPoint();
            var occupiableCondition = SingletonMonoBehaviour<OccupiablePointConditionRepository>.Instance.Find(occupiable);

            // Both branches succeed, so an empty seat differs from an occupied one only in result
            // being null.
            if (occupiableCondition.Occupied)
            {
                //占領していたらそのオブジェクト割り当て
                result.Value = occupiableCondition.occupier.gameObject;
            }
            else
            {
                // Clearing result stops an earlier occupier from staying in the shared variable.
                result.Value = null;
            }

            return TaskStatus.Success;
        }
    }
}
