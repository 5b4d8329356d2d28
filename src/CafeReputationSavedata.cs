/*
 * Saved cafe figures: reputation score, average customer satisfaction and visitor count.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class CafeReputationSavedata : Savedata
    {
        public float reputation;
        public float averageCustomerSatisfaction;
        public int visitorCount;
    }
}
