/*
 * Saved item state: the dragon manure spawn condition, spawn stopwatch ticks and the scales
 * fragments condition.
 */
namespace BRIMELIN
{
    [System.Serializable]
    public class ItemConditionRepositorySavedata : Savedata
    {
        public DragonManureSpawnConditionSavedata dragonManureSpawnCondition;
        public long spawnStopwatchTicks;
        public ScalesFragmentsConditionSavedata scalesFragmentsCondition;
    }
}
