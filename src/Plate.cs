/*
 * Defines Plate, an importable data asset holding a plate prefab, and PlateList, which lists them.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Plate")]
    public class Plate : ImportableObjectBase
    {
        public GameObject platePrefab;
    }

    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/PlateList")]
    public class PlateList : ImportableObjectList<Plate>
    {

    }
}
