/*
 * Editor-creatable asset type specialising ImportableObjectList for DishCategory, with no members.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/DishCategoryList")]
    public class DishCategoryList : ImportableObjectList<DishCategory>
    {
    }
}
