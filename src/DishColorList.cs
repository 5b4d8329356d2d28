/*
 * Editor-creatable asset type specialising ImportableObjectList for DishColor, with no members.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/DishColorList")]
    public class DishColorList : ImportableObjectList<DishColor>
    {
    }
}
