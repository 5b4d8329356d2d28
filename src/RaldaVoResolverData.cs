/*
 * Asset holding the outline and hatching settings that RaldaVoResolver reads.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(fileName = "RaldaVoResolverData", menuName = "BRIMELIN/RaldaVoResolverData")]
    public class RaldaVoResolverData : ScriptableObject
    {
        [SerializeField]
        [ReadOnly]
        bool enableOutline = false;
        [SerializeField]
        bool enableHatching = true;

        public bool EnableOutline
        {
            get
            {
                // Always false; the serialized field is never read.
                return false;
            }
        }

        public bool EnableHatching
        {
            get
            {
                // Only debug builds use the serialized setting; all other builds get true.
                if (Debug.isDebugBuild)
                {
                    return enableHatching;
                }
                return true;
            }
        }
    }
}
