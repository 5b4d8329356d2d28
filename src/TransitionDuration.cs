/*
 * Editor-creatable asset that holds one transition duration, defaulting to 1.0.
 */
namespace BRIMELIN
{
    [UnityEngine.CreateAssetMenu(menuName = "BRIMELIN/TransitionDuration")]
    public class TransitionDuration : UnityEngine.ScriptableObject
    {
        public float duration = 1.0f;
    }
}
