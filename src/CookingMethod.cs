/*
 * Editor-creatable asset type derived from ImportableObjectBase, adding no members.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/CookingMethod")]
    public class CookingMethod : ImportableObjectBase
    {
    }
}
