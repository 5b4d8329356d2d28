/*
 * Wraps OrderList as a Behavior Designer shared variable so that several tasks can work on one
 * list; the explicit conversion wraps a list directly.
 */
using System;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
    [Serializable]
    public class SharedOrderList : SharedVariable<OrderList>
    {
        public static explicit operator SharedOrderList(OrderList value) { return new SharedOrderList { mValue = value }; }
    }
}
