/*
 * Per-animal saved record: a spawn point reference, taming flag, tamed day count and stopwatch
 * ticks.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class AnimalConditionSavedata : Savedata
    {
        public SavedataObjectReference spawnPoint;
        public bool isTamed;
        public int tamedDays;
        public long stopWatchTicks;
    }
}
