/*
 * Per-spawn-point foodstuff state: empty stopwatch ticks, a dragon manure count with its day
 * counter and update flag, and the list of spawned foodstuff records.
 */
using System;
using System.Collections.Generic;

namespace BRIMELIN
{
    [Serializable]
    public class FoodstuffSpawnConditionSavedata : Savedata
    {
        public SavedataObjectReference spawnPoint;
        public long emptyStopwatchTicks;
        public int dragonManureCount;
        public bool updateDragonManureDays;
        public int dragonManureDays;
        public List<ProducedFoodstuffSavedata> spawnFoodstuffs;
    }
}
