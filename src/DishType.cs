/*
 * Editor-created asset for a dish type; it adds nothing to ImportableObjectBase.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName ="BRIMELIN/Data/DishType")]
    public class DishType : ImportableObjectBase
    {
    }
}
