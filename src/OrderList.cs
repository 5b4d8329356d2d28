/*
 * A ScriptableObject queue of orders whose storage lives on a scene OrderListEntity registered
 * through SetEntity, so List is null until such an entity exists. Entries are ID references
 * resolved through OrderRepository. Each Order points back to its list through orderList: Enqueue
 * sets that link, and removals clear it only while it still names this list. Enqueue appends and
 * Dequeue takes index 0, which gives first-in first-out order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{

    [CreateAssetMenu(menuName = "BRIMELIN/NpcAI/OrderList")]
    public class OrderList : ScriptableObject
    {
        public bool chef;
        public NpcState nextStaffState;

        OrderListEntity entity;

        //========================================
        public List<OrderReference> List
        {
            get
            {
                if(entity == null)
                {
                    return null;
                }
        
                return entity.orders;
            }
        }
        //-----------------------------------------
        public OrderListEntity Entity
        {
            get
            {
                return entity;
            }
        }
        //-----------------------------------------
        public void SetEntity(OrderListEntity entity)
        {
            this.entity = entity;
        }
        //========================================
        public void Clear()
        {
            // Back links are cleared before the references are dropped, so no order keeps pointing
            // at a list that no longer holds it.
            foreach (var reference in List)
            {
                var order = SingletonMonoBehaviour<OrderRepository>.Instance.Find(reference);
                if (order.orderList == this)
                {
                    order.orderList = null;
                }
            }
            List.Clear();
        }
        //========================================
        public void Enqueue(Order order)
        {
            // An order already in another list is only logged: its back link is moved here, and
            // the old list keeps its entry.
            var reference = new OrderReference(order);
            if(order.orderList != null)
            {
                Debug.LogError("OrderList not null. "+ order.orderList.name);
            }
            order.orderList = this;
            // This enqueue time is what OrderContractor compares against waitTime.
            order.orderListEnqueueTime = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.PlayTime.Ticks);
            List.Add(reference);
        }
        //========================================
        public bool Empty
        {
            get
            {
                // A list without an entity counts as empty, so Empty can be checked before an
                // entity registers.
                if(List == null)
                {
                    return true;
                }
                return List.Count == 0;
            }
        }
        //========================================
        public Order GetHead()
        {
            // Peeks without removing. Unlike Empty, this method, Dequeue, FindUnreservedOrder and
            // Remove read List.Count directly, so they need a registered entity.
            if(List.Count <= 0)
            {
                return null;
            }

            var reference = List[0];

            var order = SingletonMonoBehaviour<OrderRepository>.Instance.Find(reference);
            return order;
        }
        //========================================
        public Order Dequeue()
        {
            if (List.Count <= 0)
            {
                return null;
            }

            // The reference is removed before the lookup, and the back link is cleared only if it
            // still names this list.
            var reference = List[0];
            List.RemoveAt(0);
            var order = SingletonMonoBehaviour<OrderRepository>.Instance.Find(reference);
            if(order.orderList == this)
            {
                order.orderList = null;
            }
            return order;
        }
        //========================================
        // スタッフが予約していないオーダーを取得
        public Order FindUnreservedOrder()
        {
            if (List.Count <= 0)
            {
                return null;
            }

            // A missing order is logged and skipped, so one stale ID does not stop the search.
            foreach(var reference in List)
            {
                var order = SingletonMonoBehaviour<OrderRepository>.Instance.Find(reference);
                if(order == null)
                {
                    Debug.LogErrorFormat("Ordder is null ID={0} List={1}", reference.OrderID, this.name);
                    continue;
                }

                if (order.TakeReserveStaff == null)
                {
                    return order;
                }
            }
            return null;
        }
        //========================================
        public bool Remove(Order order)
        {
            if (List.Count <= 0)
            {
                return false;
            }

            // A new reference built from the order equals the stored one, because OrderReference
            // is a struct holding only the ID and struct equality compares fields.
            var reference = new OrderReference(order);

            if (List.Remove(reference))
            {
                if (order.orderList == this)
                {
                    order.orderList = null;
                }
                return true;
            }
            return false;
        }
    }
}
