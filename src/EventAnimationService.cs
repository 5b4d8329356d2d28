/*
 * Static lookups that find an EventSceneAnimationChanger or a LookAtIK on a target object or its
 * children, optionally including inactive ones.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace BRIMELIN
{
    public class EventAnimationService
    {
        public static EventSceneAnimationChanger GetEventSceneAnimationChanger(GameObject targetObject, bool includeInactive)
        {
            return targetObject.GetComponentInChildren<EventSceneAnimationChanger>(includeInactive);
        }

        public static LookAtIK GetLookAtIK(GameObject targetObject, bool includeInactive)
        {
            return targetObject.GetComponentInChildren<LookAtIK>(includeInactive);
        }
    }
}
