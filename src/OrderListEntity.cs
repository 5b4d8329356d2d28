/*
 * Scene component that holds the order references for one OrderList asset. In Awake it registers
 * itself only when the asset has no entity yet, and on destroy it unregisters only if it is still
 * the registered one. When two entities serve one asset, the first to wake wins.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN
{

    public class OrderListEntity : MonoBehaviour
    {
        public OrderList orderList;
        public List<OrderReference> orders = new List<OrderReference>();

        public void ClearOrders()
        {
            orders.Clear();
        }

        void Awake()
        {
            // 起動順序が分からないので、関営する
            if (orderList.Entity == null)
            {
                orderList.SetEntity(this);
            };
        }
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        void OnDestroy()
        {
            if(orderList.Entity == this)
            {
                orderList.SetEntity(null);
            }
        }
    }
}
