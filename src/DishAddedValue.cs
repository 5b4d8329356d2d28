/*
 * Editor-creatable asset type that adds a single integer addedValue.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/DishAddedValue")]
    public class DishAddedValue : ImportableObjectBase
    {
        public int addedValue;
    }
}
