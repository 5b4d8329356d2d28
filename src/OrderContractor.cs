/*
 * Holds at most one order per component, stored only as an ID in OrderReference, and moves orders
 * between OrderLists and this holder. The order is looked up in OrderRepository on every access,
 * so FindOrder returns null once the ID is cleared. Players and staff can take the head of a list
 * with TryTakeOrder. Staff can instead reserve the first unreserved order with
 * TryStaffReserveOrder and later claim it with TryStaffTakeOrderFromReserve, which needs the order
 * to still sit in the reserved list. npc and staffEntity are cached in Start, and any call made
 * before Start sees them as null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{
    public class OrderContractor : MonoBehaviour
    {
        public OrderReference orderReference;
        
        /// <summary>
        /// True whenever the stored ID is non-zero; it does not check that the order still exists
        /// in the repository.
        /// </summary>
        public bool HasOrder => this.orderReference.HasOrder;

        Npc npc;
        StaffEntity staffEntity;

        //========================================
        public int GetOrderID()
        {
            return orderReference.OrderID;
        }
        //========================================
        public Order FindOrder()
        {
            return SingletonMonoBehaviour<OrderRepository>.Instance.Find(orderReference);
        }
        //========================================
        public void SetOrder(Order order, bool isPlayerTake)
        {
            // Replaces any held reference without releasing or unreserving the previous order. A
            // player take also clears lastTakenCharacter, while a non-player take leaves the old
            // value in place.
            orderReference = new OrderReference(order);
            order.isLastTakenPlayer = isPlayerTake;
            if (order.isLastTakenPlayer)
            {
                order.lastTakenCharacter = null;
            }
        }
        //========================================
        public void ClearOrder()
        {
            // The reservation is dropped only when this staff member made it, so a reservation by
            // another staff member survives. The order itself stays in the repository and in any
            // list it belongs to.
            var order = FindOrder();
            if(staffEntity != null && order != null)
            {
                if(order.TakeReserveStaff == staffEntity.staff)
                {
                    order.TakeReserveStaff = null;
                }
            }
            orderReference.Clear();
        }
        //========================================
        public bool TryTakeOrder(OrderList orderList, bool isPlayerTake, long waitTime = 0)
        {
            // Fails when an order is already held, when the list is empty, or when the head has
            // waited fewer than waitTime ticks.
            if(OrderAcceptable(orderList,isPlayerTake,waitTime) == false)
            {
                return false;
            }

            // The head is taken whether or not it is reserved, so any staff reservation on it is
            // cleared below.
            var order = orderList.Dequeue();

            order.isLastTakenPlayer = isPlayerTake;
            // A holder without an Npc records null as the last taker.
            if (npc != null)
            {
                order.lastTakenCharacter = npc.character;
            }
            else
            {
                order.lastTakenCharacter = null;
            }
            order.TakeReserveStaff = null;
            orderReference = new OrderReference(order);
            return true;
        }
        //========================================
        // スタッフが予約する
        OrderList reserveOrderList = null;
        /// <summary>
        /// Reserving leaves the order in its list and only sets the reference and reserveOrderList;
        /// the claim step removes it later. waitTime is checked against the list head, which may
        /// not be the order that gets reserved. staffEntity must already be cached by Start.
        /// </summary>
        public bool TryStaffReserveOrder(OrderList orderList,long waitTime = 0)
        {
            if (OrderAcceptable(orderList, false, waitTime) == false)
            {
                return false;
            }

            // The first unreserved order in list order wins: with A reserved and B free, B is
            // reserved.
            var order = orderList.FindUnreservedOrder();
            if(order == null)
            {
                return false;
            }
            order.TakeReserveStaff = staffEntity.staff;
            orderReference = new OrderReference(order);
            reserveOrderList = orderList;
            return true;

        }
        //========================================
        public bool ExistStaffReserveOrder()
        {
            // A reservation stays valid only while the held order is still in the same list it was
            // reserved from. Once the order has been dequeued or moved to another list, this
            // returns false.
            var order = this.FindOrder();
            if (order == null)
            {
                return false;
            }
            if(order.orderList == null || reserveOrderList == null){
                return false;
            }
            if(order.orderList != reserveOrderList)
            {
                return false;
            }

            return true;
        }
        //========================================
        public bool TryStaffTakeOrderFromReserve()
        {
            var order = FindOrder();

            // For a stale reservation, both the remembered list and the order's reservation mark
            // are cleared, but orderReference is kept.
            if(ExistStaffReserveOrder() == false)
            {
                reserveOrderList = null;
                if(order != null)
                {
                    order.TakeReserveStaff = null;
                }
                return false;
            }

            OrderList orderList = reserveOrderList;
            // The order leaves the list here and stays held through the orderReference set when it
            // was reserved.
            reserveOrderList.Remove(order);
            reserveOrderList = null;

            order.TakeReserveStaff = null;

            order.isLastTakenPlayer = false;
            if (npc != null)
            {
                order.lastTakenCharacter = npc.character;
                order.lastTakenOrderNpcState = npc.state;
            }
            return true;
        }
        //========================================
        // オーダーリストから注文を取る
        public bool TryTakeOrder(OrderList orderList,Order order)
        {
            // Takes one specific order rather than the head, always as a player take, and only if
            // the order's back link names this list.
            if(order == null || orderList == null)
            {
                return false;
            }
            if (orderList.Empty)
            {
                return false;
            }
            if (order.orderList != orderList)
            {
                Debug.LogError("TryTakeOrder 削除先のオーダーリストがあってない");
                return false;
            }

            if(orderList.Remove(order) == false)
            {
                Debug.LogError("TryTakeOrder オーダーリストから削除できなかった");
                return false;
            }
            order.isLastTakenPlayer = true;
            order.lastTakenCharacter = null;
            orderReference = new OrderReference(order);
            return true;
        }
        //========================================
        // 注文を開放する
        public void ReleaseOrder(bool checkOrderResult = true)
        {
            // An order that is still unevaluated or still listed is only logged. The reference is
            // then cleared and the order is handed to OrderRepository.Release.
            var order = FindOrder();
            if (order != null)
            {
                if (checkOrderResult && order.result == Order.OrderResult.Unconfirmed)
                {
                    // This local npc hides the cached field and is fetched again with
                    // GetComponent.
                    var npc = GetComponent<Npc>();
                    string stateName = "null";
                    if(npc != null)
                    {
                        stateName = npc.GetStateName();
                    }
                    Debug.Log("未評価オーダーを削除しようとしました。 " +order.ID + "," + gameObject.name + "," + stateName +","+order.result);
                }
                if (order.orderList != null)
                {
                    Debug.LogFormat("オーダーリストからオーダーが破棄されていません。 orderID = {0} List={1}",order.ID, order.orderList.name);
                }
            }
            orderReference.Clear();
 
            SingletonMonoBehaviour<OrderRepository>.Instance.Release(order);
        }
        //========================================
        // 注文を履歴リストに保存する
        public void PushToHistory()
        {
            // Adds the held order to OrderHistory and keeps the reference; does nothing when no
            // order is found.
            var order = FindOrder();
            if(order == null)
            {
                return;
            }

            SingletonMonoBehaviour<OrderHistory>.Instance.Add(order);
        }
        //========================================
        public void CopyToList(OrderList orderList)
        {
            var order = SingletonMonoBehaviour<OrderRepository>.Instance.Find(orderReference);
            
            if (order == null)
            {
                Debug.LogWarning("ReleaseOrder order is null");
                return;
            }

            // Removing the order from its current list first normally clears its back link, so
            // Enqueue does not log. The holder keeps its reference.
            if (order.orderList != null)
            {
                order.orderList.Remove(order);
            }

            orderList.Enqueue(order);
        }
        //========================================
        // Start is called before the first frame update
        void Start()
        {
            // Either component may be absent; npc is null-checked wherever it is used.
            npc = GetComponent<Npc>();
            staffEntity = GetComponent<StaffEntity>();
        }
        //R============================================
        bool OrderAcceptable(OrderList orderList,bool isPlayable,long waitTime = 0)
        {
            // Any held order makes the holder unable to accept another.
            var order = this.FindOrder();
            if(order != null)
            {
                return false;
            }
            if (orderList.Empty)
            {
                return false;
            }
            // Example: head enqueued at tick 1000, play time now 1500 and waitTime 600 gives 500 <
            // 600, so the order is refused until tick 1600.
            if(waitTime > 0)
            {
                var head = orderList.GetHead();
                var time = SingletonMonoBehaviour<GameTimer>.Instance.PlayTime.Ticks - head.orderListEnqueueTime.Ticks;

                if(time < waitTime)
                {
                    return false;
                }
            }
            return true;
        }
        //========================================
        // 廃棄中オーダーリストの破棄
        public void DropOrder(List<OrderList> orderLists)
        {
            // Removes the held order only from the given lists that match its back link; the
            // reference itself is not cleared.
            var order = FindOrder();
            if(order == null)
            {
                return;
            }

            foreach(var orderList in orderLists)
            {
                if(orderList == null)
                {
                    continue;
                }

                if(orderList == order.orderList)
                {
                    orderList.Remove(order);
                }
            }
        }



    }


}
