/*
 * Editor-creatable list of DishAddedValue assets, with a lookup by the addedValue integer.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/DishAddedValueList")]
    public class DishAddedValueList : ImportableObjectList<DishAddedValue>
    {
        public DishAddedValue Find(int addedValuePoint)
        {
            foreach (DishAddedValue da in list) {
                if (da.addedValue == addedValuePoint) {
                    return da;
                }
            }
            // No entry matched the point, so the first entry is returned as the default.
            return list[0];
        }

    }
}
