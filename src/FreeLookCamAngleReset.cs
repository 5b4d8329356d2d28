/*
 * Starts the free-look camera's angle reset on the frame the camera-reset input is pressed.
 */
using UnityEngine;
using UnityStandardAssets.Cameras;


namespace BRIMELIN
{
    public class FreeLookCamAngleReset : MonoBehaviour
    {
        FreeLookCam freeLookCam;



        /// <summary>
        /// Expects a FreeLookCam on the same object.
        /// </summary>
        void Start()
        {
            this.freeLookCam = GetComponent<FreeLookCam>();
        }

        void Update()
        {
            if (InputHelper.GetButtonDown(InputAlias.CameraReset))
            {
                this.freeLookCam.StartResetAngle();
            }
        }
    }
}
