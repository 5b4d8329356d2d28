/*
 * In debug builds only, pressing F5 switches the PivotBasedCameraRig on the same object on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;


namespace BRIMELIN {
	public class SwitchCameraRigLock : MonoBehaviour {

		PivotBasedCameraRig cameraRig;

		// Use this for initialization
		void Start () {

			if (!Debug.isDebugBuild)
				return;

			cameraRig = GetComponent<PivotBasedCameraRig> ();

		}

		// Update is called once per frame
		void Update () {
			if (!Debug.isDebugBuild)
				return;
			
			KeyCode KEY = KeyCode.F5;
			// Nothing happens if no rig was found, because the component check then fails.
			if (Input.GetKeyDown(KEY) && cameraRig) {
				cameraRig.enabled = !cameraRig.enabled;
			}
		}
	}
}
