/*
 * Plays its particle systems while the active player is inside this object's trigger and stops
 * them when the player leaves. The player is recognised by comparing the other collider's tag with
 * the current PlayerController.ActiveInstance tag.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class EffectActivator : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem[] particles;

        private void Start()
        {
        }

        private void OnTriggerEnter(Collider other)
        {
            // NULLの時は即リターン
            if (PlayerController.ActiveInstance == null) return;

            var playerTag = PlayerController.ActiveInstance.tag;
            if (other.tag == playerTag)
            {
                foreach (var item in particles)
                {
                    item.Play();
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // NULLの時は即リターン
            if (PlayerController.ActiveInstance == null) return;

            var playerTag = PlayerController.ActiveInstance.tag;
            if (other.tag == playerTag)
            {
                foreach (var item in particles)
                {
                    item.Stop();
                }
            }
        }
    }
}
