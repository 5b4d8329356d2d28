/*
 * Copies camera rotation speed and left-right and up-down inversion from the option singleton onto
 * the FreeLookCam on this object, once at Start and again whenever options are applied.
 */
using UnityEngine;
using UnityStandardAssets.Cameras;


namespace BRIMELIN
{
    public class FreeLookCamInfoSetter : MonoBehaviour
    {
        FreeLookCam freeLookCam;



        void Start()
        {
            SetInfo();
            // Subscribing keeps the camera in step with later option changes.
            OptionSystemContorol.OnApplyOptions += SetInfo;
        }

        void OnDestroy()
        {
            // Unsubscribing stops the static event from calling into a destroyed component.
            OptionSystemContorol.OnApplyOptions -= SetInfo;
        }

        void SetInfo()
        {
            // Fetched lazily because SetInfo may be called before or after Start.
            if (this.freeLookCam == null)
            {
                this.freeLookCam = GetComponent<FreeLookCam>();
            }
            this.freeLookCam.TurnSpeed = SingletonMonoBehaviour<OptionInfo>.Instance.CameraRotateSpeed;
            this.freeLookCam.IsLeftRightReverse = SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraLRReverse;
            this.freeLookCam.IsUpDownReverse = SingletonMonoBehaviour<OptionInfo>.Instance.IsCameraUDReverse;
        }
    }
}
