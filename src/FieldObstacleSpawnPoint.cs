/*
 * Asset for a field obstacle position; it holds only a reference to the foodstuff spawn point it
 * is tied to, and FieldObstacleCondition refers to it.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/FieldObstacleSpawnPoint")]
    public class FieldObstacleSpawnPoint : ImportableObjectBase
    {
        //-------------------------------------------------
        // Editor settings.
        //-------------------------------------------------
        [ImportableObjectReference]
        public FoodstuffSpawnPoint spawnPoint;
    }
}
