/*
 * Asset for where an animal appears: a main foodstuff spawn point, whose respawnHour times drops,
 * extra spawn points, color data, and tamedDays, the limit AnimalCondition's day count may reach.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/AnimalSpawnPoint")]
    public class AnimalSpawnPoint : ImportableObjectBase
    {
        //-------------------------------------------------
        // Editor settings.
        //-------------------------------------------------
        [ImportableObjectReference]
        public FoodstuffSpawnPoint spawnPoint;

        [ImportableObjectReference]
        public FoodstuffSpawnPoint[] additionalSpawnPoints;

        public AnimalColorData colorData;

        // いなくなるまでの日数  
        public int tamedDays = 3;

    }
}
