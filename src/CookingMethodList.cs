/*
 * Editor-creatable asset type specialising ImportableObjectList for CookingMethod, with no
 * members.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/CookingMethodList")]
    public class CookingMethodList : ImportableObjectList<CookingMethod>
    {
    }
}
