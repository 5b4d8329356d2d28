/*
 * Serializable handle to an Order by ID alone, with 0 meaning no order; a null order also yields
 * 0. Two references holding the same ID compare equal, and OrderList.Remove relies on that.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    [System.Serializable]
    public struct OrderReference
    {
        [SerializeField]
        private int orderID;

        public OrderReference(Order order)
        {
            if (order == null)
            {
                orderID = 0;
                return;
            }
            orderID = order.ID;
        }

        public int OrderID
        {
            get
            {
                return orderID;
            }
        }
        public bool HasOrder
        {
            get
            {
                return orderID != 0;
            }
        }

        public void Clear()
        {
            orderID = 0;
        }

    }
}
