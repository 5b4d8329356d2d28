/*
 * Reacts to a collision only while the flag is set and the other object is on the layer named
 * Ground. It then freezes the Rigidbody, plays a sound chosen by the serialized type, and clears
 * the flag so later contacts are ignored.
 */
using UnityEngine;
using BRIMELIN;

namespace BRIMELIN
{
    public class FieldGimmickGroundingCheck : MonoBehaviour
    {

        private enum GroundingCheckSEType
        {
	        kFruit = 0,
	        kMeat,
	        /// <summary>
	        /// kDefault shares value 0 with kFruit, so it plays the fruit sound.
	        /// </summary>
	        kDefault=kFruit
        }

        [SerializeField] GroundingCheckSEType type;
        private bool isEnable = true;

        public bool IsEnable
        {
            get
            {
                return isEnable;
            }
            set
            {
                isEnable = value;
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (!isEnable) return;

            if (collision.gameObject.layer == LayerMask.NameToLayer("Ground"))
            {
                // Needs a Rigidbody on this object.
                GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
                switch (type)
                {
                    case GroundingCheckSEType.kFruit:
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldrFuit);
                        break;
                    case GroundingCheckSEType.kMeat:
	                    // no use.
                    default: break;
                }

                // Other scripts can set IsEnable to true to re-arm the check.
                isEnable = false;
            }
        }

    }
}
