/*
 * Editor-creatable asset type holding a Unity Color, five float element values and an invisibility
 * flag.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/DishColor")]
    public class DishColor : ImportableObjectBase
    {
        public Color color;

        public float elementR;
        public float elementG;
        public float elementB;
        public float elementW;
        public float elementK;

        public bool isInvisible;
    }
}
