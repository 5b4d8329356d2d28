/*
 * A trigger on the dog's head: a Player-tagged entry sets a flag that Zukkidon.HeadAttack reads
 * and clears, exit clears it, and an AnimalObstacle-tagged entry calls HeadClush, which stuns the
 * dog only during Rush.
 */
using UnityEngine;

namespace BRIMELIN
{
    [RequireComponent(typeof(Collider))]
    public class ZukkidonHead : MonoBehaviour
    {
        [SerializeField]
        private Zukkidon zukkidon = null;

        private static readonly string PlayerTag = "Player";
        private static readonly string ObstacleTag = "AnimalObstacle";

        /// <summary>
        /// Written by HeadAttack as well as by the trigger callbacks, so a hit clears contact until
        /// the next entry.
        /// </summary>
        public bool IsContactPlayer { set { this.isContactPlayer = value; } get { return this.isContactPlayer; } }
        private bool isContactPlayer = false;

        private void OnTriggerEnter(Collider col)
        {
            if (col.gameObject.CompareTag(PlayerTag))
            {
                this.isContactPlayer = true;
            }
            //壁ならStunStateに変更
            else if (col.gameObject.CompareTag(ObstacleTag))
            {
                this.zukkidon.HeadClush();
            }
        }

        private void OnTriggerExit(Collider col)
        {
            if (col.gameObject.CompareTag(PlayerTag))
            {
                this.isContactPlayer = false;
            }
        }
    }
}
