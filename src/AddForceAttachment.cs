/*
 * Applies one force to this object's Rigidbody when the component starts, using the configured
 * ForceMode, and does nothing if there is no Rigidbody. The force is either the fixed vector or
 * that vector plus a random horizontal push.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class AddForceAttachment : MonoBehaviour
    {
        [SerializeField]
        private bool isAddRandomVecXZ;
        [SerializeField]
        private Vector3 addVec = Vector3.zero;
        [SerializeField]
        private ForceMode forceMode = ForceMode.VelocityChange;
        [SerializeField]
        private float randomForce = 1.0f;


	    void Start()
        {
            var rb = this.GetComponent<Rigidbody>();
            if ( rb == null )
            {
                return;
            }

            Vector3 force = this.CalcForce();
            rb.AddForce( force, this.forceMode );
	    }

        private Vector3 CalcForce()
        {
            if ( this.isAddRandomVecXZ == false )
            {
                return this.addVec;
            }

            // The angle is drawn in degrees and converted to radians, which gives a unit vector on
            // the XZ plane. For example, 90 degrees gives about (0, 0, 1), so with randomForce 2
            // and addVec zero the force is (0, 0, 2).
            float rad = Random.Range( 0f, 360f );
            float rotRad = rad * Mathf.Deg2Rad;

            float randomX = Mathf.Cos( rotRad );
            float randomZ = Mathf.Sin( rotRad );

            Vector3 addRandomVec = new Vector3( randomX, 0, randomZ );


            return this.addVec + (addRandomVec * this.randomForce);
        }

    }

}
