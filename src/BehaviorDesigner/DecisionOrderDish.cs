/*
 * Decides what a customer orders. It finds the Npc's current Order through its OrderContractor and
 * picks a favorite recipe for the Npc's character. It records that pick in the character's
 * condition, then stores a clone of the final dish and the time it was decided. If the staff
 * member who last handled the order had changed the dish as their last operation, a random menu
 * item replaces the pick.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{
    /// <summary>
    /// お客の料理オーダー決定する
    /// </summary>
    [TaskCategory("BRIMELIN"), TaskDescription("お客の料理オーダー決定する")]
    public class DecisionOrderDish : Action
    {
        /// <summary>
        /// Both components are looked up in OnStart when the task begins, and each OnUpdate reuses
        /// them.
        /// </summary>
        OrderContractor contractor = null;
        Npc npc = null;

        public override void OnStart()
        {
            contractor = GetComponent<OrderContractor>();
            npc = GetComponent<Npc>();
        }

        public override TaskStatus OnUpdate()
        {
            if (contractor == null)
            {
                Debug.LogError("OrderContractor contractor is null");
                return TaskStatus.Failure;
            }

            Order order = contractor.FindOrder();

            if (order == null)
            {
                Debug.LogError("OrderContractor oder not Created");
                return TaskStatus.Failure;
            }

            var Clonelist = SingletonMonoBehaviour<CafeMenu>.Instance.CloneList();
            var npcCharacter = npc.character;

            var condition = SingletonMonoBehaviour <CharacterConditionRepository>.Instance.Find(npcCharacter);

            // A null pick means no dish could be chosen for this character, so the task fails
            // before the condition or the order is touched.
            var orderRecipe = FavoriteCafeMenuDishSelector.Select(npcCharacter);

            if (orderRecipe == null)
            {
                return TaskStatus.Failure;
            }

            // The favorite pick is recorded before the mistake branch below can swap in a random
            // dish, so OrderedRecipes gets the chosen recipe, not what ends up in orderDish.
            condition.OrderedRecipes.Add(orderRecipe.Recipe);

            if (order.lastTakenCharacter != null && IsMisstakeOrder(order))
            {
                //配膳ミス
                //ランダムで出すと、おかしなオーダーなのに選んだ料理だったのでOKになることある
                orderRecipe = SingletonMonoBehaviour<CafeMenu>.Instance.GetRandom();
                
            }


            // The order receives the result of Clone rather than the menu item instance itself.
            order.orderDish = (Dish)orderRecipe.Clone();
            //料理を決めた日時を決める
            order.orderTime =
                new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
            return TaskStatus.Success;
        }

        /// <summary>
        /// Returns true only when the last taker resolves to a GameObject with a StaffEntity whose
        /// recorded LastOperation has orderModify equal to ChangeOrderDish. Each missing link
        /// returns false, and every one except a null LastOperation also logs an error.
        /// </summary>
        bool IsMisstakeOrder(Order order)
        {
            if (order.lastTakenCharacter == null)
            {
                Debug.LogError("LastTakenCharacter is null");
                return false;
            }

            var staff = order.lastTakenCharacter.GetGameObject();

            if (staff == null)
            {
                Debug.LogError("Order Staff is null");
                return false;
            }

            var staffEntity = staff.GetComponent<StaffEntity>();
            if (staffEntity == null)
            {
                Debug.LogError("Staff is null");
                return false;
            }

            var condition = SingletonMonoBehaviour<StaffConditionRepository>.Instance.Find(staffEntity.staff);

            if (condition.LastOperation == null)
            {
                //何も行動していない
                return false;
            }

            return condition.LastOperation.orderModify == StaffOperation.OrderModify.ChangeOrderDish;
        }
    }
}
