/*
 * Saved foodstuff spawn state: a list of per-spawn-point records plus an array of plant condition
 * records.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
    [System.Serializable]
    public class FoodstuffSpawnConditionRepositorySavedata : Savedata
    {
        public List<FoodstuffSpawnConditionSavedata> foodstuffSpawnConditions;
        public PlantConditionSavedata[] plantConditions;
    }
}
