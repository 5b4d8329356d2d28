/*
 * Per-spawn-point field drop state: counts of fruits spawned for the player and for the dragon,
 * plus empty stopwatch ticks.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class FieldDropItemConditionSavedata : Savedata
    {
        public SavedataObjectReference spawnPoint;
        public int spawnFruitsCounttForPlayer;
        public int spawnFruitsCounttForDragon;
        public long emptyStopwatchTicks;
    }
}
