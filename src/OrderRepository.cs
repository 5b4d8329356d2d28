/*
 * Owns the live Order objects and hands out increasing IDs. Each order sits in a list, which sets
 * iteration order, and in a dictionary for lookup by ID. CreateOrder fills both and Release
 * empties both. CleanUp releases every order that has left and is no longer held by an order list,
 * the player or staff; IsWorkinigOrderEmpty applies the same test without removing anything.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
    public class OrderRepository : SingletonMonoBehaviour<OrderRepository>
    {
        //保存する所
        [UnityEngine.SerializeField]
        List<Order> orders = new List<Order>();

        //割り振るIDのカウンター
        [UnityEngine.SerializeField]
        int orderIDCounter = 1;

        //orderlistの保存
        [UnityEngine.SerializeField]
        List<OrderList> orderLists = new List<OrderList>();

        /// <summary>
        /// Mirrors orders by ID; CreateOrder and Release keep the two collections in step.
        /// </summary>
        Dictionary<int, Order> orderDictonary = new Dictionary<int, Order>();

        public List<Order> GetList()
        {
            // Returns the repository's own list, not a copy, so caller changes affect the
            // repository.
            return orders;
        }

        public List<OrderList> GetOrderLists()
        {
            return orderLists;
        }

        public void Initialize()
        {
            NewGame();
        }

        public void NewGame()
        {
            orders.Clear();
            orderDictonary.Clear();
            // IDs restart at 1 only here; ReleaseAll empties the collections but keeps counting.
            orderIDCounter = 1;
        }

        public void ReleaseAll()
        {
            orderDictonary.Clear();
            orders.Clear();
        }

        public Order Find(OrderReference orderRefrence)
        {
            return Find(orderRefrence.OrderID);
        }

        public Order Find(int ID)
        {
            Order result;
            if(orderDictonary.TryGetValue(ID, out result)) {
                return result;
            }
            return null;
        }

        public Order CreateOrder()
        {
            var order = new Order();
            // Each order gets separate clones of the unconfirmed dish for its ordered, served and
            // eaten slots, so changing one leaves the others and the source untouched.
            order.orderDish = (Dish)SingletonMonoBehaviour<DishEvaluator>.instance.GetUnconfirmedDish().Clone();
            order.serveDish = (Dish)SingletonMonoBehaviour<DishEvaluator>.instance.GetUnconfirmedDish().Clone();
            order.ateDish = (Dish)SingletonMonoBehaviour<DishEvaluator>.instance.GetUnconfirmedDish().Clone();
            orders.Add(order);
            order.OnCreatedFromRepository(orderIDCounter);
            // Keyed by order.ID after OnCreatedFromRepository receives the counter; Dictionary.Add
            // throws if that key already exists.
            orderDictonary.Add(order.ID, order);

            orderIDCounter++;

            return order;
        }

        public void Release(Order targetOrder)
        {
            // Matches by ID, so any Order object carrying the same ID is removed.
            orderDictonary.Remove(targetOrder.ID);
            for(int index = 0; index < orders.Count; index++) {
                var order = orders[index];
                if(order.ID == targetOrder.ID) {
                    orders.RemoveAt(index);
                    targetOrder.OnReleasedFromRepository();
                }
            }
        }


        public bool ExistsCustomer()
        {
            if(orders.Count == 0) {
                return false;
            }
            foreach(var order in orders) {
                // An order whose leaveTime is still zero ticks counts as a customer still present.
                if(order.leaveTime.Ticks == 0) {
                    return true;
                }
            }

            return false;
        }

        public bool IsWorkinigOrderEmpty(bool ignorePlayer = false)
        {
            // Also true when there are no orders.
            for(int index = 0; index < orders.Count; index++) {
                var order = orders[index];
                if(!IsCleanUpTargetOrder(order, ignorePlayer)) {
                    return false;
                }
            }
            return true;
        }
        
        public void CleanUp()
        {
            // Targets are gathered first because Release removes from orders, which would shift
            // indexes under this loop.
            var removeOrders = new List<Order>();
            for(int index = 0; index < orders.Count; index++) {
                var order = orders[index];
                if(IsCleanUpTargetOrder(order)) {
                    removeOrders.Add(order);
                }
            }

            foreach(var order in removeOrders) {
                Release(order);
            }
        }

        /// <summary>
        /// Each check that fails returns false at once. An order qualifies only if it is non-null,
        /// has a nonzero leaveTime and has no orderList. It must also not be the player's current
        /// order, unless ignorePlayer is set, and must not be held by staff.
        /// </summary>
        bool IsCleanUpTargetOrder(Order order, bool ignorePlayer = false)
        {
            if(order == null) {
                return false;
            }

            if(order.leaveTime.Ticks == 0) {
                return false;
            }

            if(order.orderList != null) {
                return false;
            }

            if(!ignorePlayer && SingletonMonoBehaviour<PlayableCafeWorks>.Instance.HasOrder && SingletonMonoBehaviour<PlayableCafeWorks>.Instance.GetOrderID() == order.ID) {
                return false;
            }

            if(SingletonMonoBehaviour<StaffConditionRepository>.Instance.HasOrder(order)) {
                return false;
            }

            return true;
        }
    }
}
