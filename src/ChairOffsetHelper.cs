/*
 * Turns a body size and a facing rotation into a world-space seating offset, using the ChairOffset
 * asset's vector for that size.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class ChairOffsetHelper : MonoBehaviour
    {
        public enum BodyType
        {
            Small,
            Medium,
            Large,
        }

        //------------------------------

        [SerializeField] private ChairOffset chairOffset = null;
        [SerializeField] private BodyType bodyType = BodyType.Medium;

        public Vector3 Offset(Quaternion rotation)
        {
            return CalculateOffset(bodyType, chairOffset, rotation);
        }

        public static Vector3 CalculateOffset(BodyType type, ChairOffset offset, Quaternion rotation)
        {
            // Medium is the fallback if the type matches none of the cases.
            Vector2 xy = offset.medium;
            switch (type)
            {
                case BodyType.Small:
                    xy = offset.small;
                    break;
                
                case BodyType.Medium:
                    xy = offset.medium;
                    break;
                
                case BodyType.Large:
                    xy = offset.large;
                    break;
            }
            // x moves along the rotated forward axis and y is added straight up. For example,
            // medium (0.3, 0.5) with a 90° yaw gives (0.3, 0.5, 0).
            Vector3 direction = rotation * Vector3.forward;
            return xy.x * direction + new Vector3(0f, xy.y, 0f);
        }
    }
}
