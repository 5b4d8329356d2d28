/*
 * Saved cafe menu, stored as an array of dish records.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class CafeMenuSavedata : Savedata
    {
        public DishSavedata[] dishs;
    }
}
