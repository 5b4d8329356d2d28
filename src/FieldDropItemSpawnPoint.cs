/*
 * Asset for a field drop point: the foodstuff spawn point that supplies respawnHour, and a
 * DropperType that decides which count's emptying restarts FieldDropItemCondition's stopwatch.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/FieldDropItemSpawnPoint")]
    public class FieldDropItemSpawnPoint : ImportableObjectBase
    {
        /* Enum. */
        public enum DropperType
        {
            kNone = -1,
            kTree = 0,
            kGrass = 1,
            kHole = 2,
        };

        //-------------------------------------------------
        // Editor settings.
        //-------------------------------------------------
        [ImportableObjectReference]
        public FoodstuffSpawnPoint spawnPoint;

        public DropperType dropperType = DropperType.kNone;
    }
}
