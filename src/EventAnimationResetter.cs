/*
 * Serializes arrays of animator override controllers and base animation clips set in the
 * inspector.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class EventAnimationResetter : MonoBehaviour
    {
        [SerializeField]
        AnimatorOverrideController[] overrideControllers;
        [SerializeField]
        AnimationClip[] baseAnimations;
    }
}
