/*
 * Per-spawn-point saved flag recording whether a field obstacle was removed.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class FieldObstacleConditionSavedata : Savedata
    {
        public SavedataObjectReference spawnPoint;
        public bool isRemoved;
    }
}
