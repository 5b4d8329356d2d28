/*
 * Editor-created asset list of FieldDropItemSpawnPoint entries; it adds nothing to
 * ImportableObjectList.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/FieldDropItemSpawnPointList")]
    public class FieldDropItemSpawnPointList : ImportableObjectList<FieldDropItemSpawnPoint>
    {
    }
}
