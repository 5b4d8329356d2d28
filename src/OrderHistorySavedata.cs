/*
 * Saved order history: a list of order records plus an evaluatedIndex integer.
 */
using System;
using System.Collections.Generic;

namespace BRIMELIN
{
    [Serializable]
    public class OrderHistorySavedata : Savedata
    {
        public int evaluatedIndex;
        public List<OrderSavedata> history;
    }
}
