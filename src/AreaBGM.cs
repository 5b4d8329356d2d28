/*
 * Trigger volume that asks the BGMManager singleton to start this area's BGM when an object tagged
 * Player enters, except during an event scene.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class AreaBGM : MonoBehaviour
    {
        [SerializeField]
        private BGMManager.Area area;

        private void OnTriggerEnter( Collider other )
        {
            // CheckInstance may be null, so a missing SceneSequencer does not block the switch.
            var inst = SingletonMonoBehaviour<SceneSequencer>.CheckInstance;
            if ( inst != null )
            {
                if ( inst.IsEventScene )
                {
                    return;
                }
            }

            if ( other.tag != "Player" )
            {
                return;
            }

            SingletonMonoBehaviour<BGMManager>.Instance.StartAreaBGM( this.area );
        }
    }
}

/* EOF */
