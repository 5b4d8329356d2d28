/*
 * Editor-created asset list of FieldObstacleSpawnPoint entries; it adds nothing to
 * ImportableObjectList.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/FieldObstacleSpawnPointList")]
    public class FieldObstacleSpawnPointList : ImportableObjectList<FieldObstacleSpawnPoint>
    {
    }
}
