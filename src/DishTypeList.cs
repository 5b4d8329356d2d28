/*
 * Editor-created asset list of DishType entries; it adds nothing to ImportableObjectList.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName ="BRIMELIN/Data/Lists/DishTypeList")]
    public class DishTypeList : ImportableObjectList<DishType>
    {
    }
}
