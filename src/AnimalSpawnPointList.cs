/*
 * Editor-created asset list of AnimalSpawnPoint entries; it adds nothing to ImportableObjectList.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/AnimalSpawnPointList")]
    public class AnimalSpawnPointList : ImportableObjectList<AnimalSpawnPoint>
    {
    }
}
