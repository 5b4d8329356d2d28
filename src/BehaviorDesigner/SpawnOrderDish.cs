/*
 * Creates the model of the served dish at the seat's dish point. It takes the plate and dish
 * prefabs from the serve dish's recipe and spawns through Order.SpawnDishModel with the given pool
 * and plate object.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{

    /// <summary>
    /// オーダーされた料理を生成する
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("オーダーされた料理を生成する")]
    public class SpawnOrderDish : Action
    {
        public NpcPool dishPool;

        public GameObject dishPlateObj;

        OrderContractor contractor = null;
        public override void OnStart()
        {
            contractor = GetComponent<OrderContractor>();
        }

        public override TaskStatus OnUpdate()
        {
            if (contractor == null)
            {
                Debug.LogError("TryTakeOrder contractor is null");
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                return TaskStatus.Failure;
            }

            //すでに描写されていたら成功
            if (order.GetDishModel() != null)
            {
                return TaskStatus.Success;
            }

            var point = order.GetSeat().dishPoint;

            // The prefabs come from serveDish, not orderDish, so DecisionServeDish must have set
            // serveDish before this runs.
            var platePrefab = order.serveDish.Recipe.plate.platePrefab;

            var dishPrefab = order.serveDish.Recipe.dishPrefab;

            // A missing prefab only logs a warning naming the recipe's importName, and spawning
            // still goes ahead.
            if (platePrefab == null || dishPrefab == null)
            {
                Debug.LogWarning("Recipe: " + order.serveDish.Recipe.importName + " Dish or Plate Prefab is null.");
            }

            order.SpawnDishModel(dishPool, point, dishPlateObj,dishPrefab,platePrefab,false,null);

            return TaskStatus.Success;
        }

    }
}
