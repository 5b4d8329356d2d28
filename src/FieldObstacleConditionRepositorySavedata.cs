/*
 * Serializable list of per-spawn-point field obstacle records, nested in the whole-game savedata.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
    [System.Serializable]
    public class FieldObstacleConditionRepositorySavedata : Savedata
    {
        public List<FieldObstacleConditionSavedata> fieldObstacleConditions;
    }
}
