/*
 * Shows a live readout of input for checking key bindings. Each frame, Update clears a shared
 * StringBuilder and samples Unity's raw Horizontal and Vertical axes beside the cInput move and
 * camera axes and the buttons named through InputAlias. It formats one reading per line, and OnGUI
 * prints the whole text as a single label. Nothing is sampled until KeyBindConditionRepository
 * reports initialization, so the label stays empty until then. Pressing the cInput Jump button
 * also toggles cGUI.
 */
using UnityEngine;
using System.Text;

namespace BRIMELIN {
public class InputTest : MonoBehaviour {

    StringBuilder inputLog = new StringBuilder();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!KeyBindConditionRepository.Initialized)
        {
            return;
        }

        // Setting Length to 0 reuses the builder's buffer, so each frame's text replaces the last
        // one instead of being appended to it.
        inputLog.Length = 0;

        var input0H = Input.GetAxis("Horizontal");
        var input0V = Input.GetAxis("Vertical");

        var inputMH = cInput.GetAxis("MoveHorizontal");
        var inputMV = cInput.GetAxis("MoveVertical");

        var inputCH = cInput.GetAxis("CameraHorizontal");
        var inputCV = cInput.GetAxis("CameraVertical");

        var inputCL = cInput.GetButton(InputAlias.CameraLeftRotate);
        var inputCR = cInput.GetButton(InputAlias.CameraRightRotate);
        var inputCRs = cInput.GetButton(InputAlias.CameraReset);

        var inputJ = cInput.GetButton(InputAlias.Jump);
        var inputA = cInput.GetButton(InputAlias.Action);
        var inputW = cInput.GetButton(InputAlias.Whistle);

        var inputMM = cInput.GetButton(InputAlias.MainMenu);
        var inputDM = cInput.GetButton(InputAlias.DishMenu);

        var inputRTC = cInput.GetButton(InputAlias.ReturnToCafe);
        var inputP = cInput.GetButton(InputAlias.Pause);

        var inputFW = cInput.GetButton(InputAlias.FlapWings);
        var inputDS = cInput.GetButton(InputAlias.Descend);

        // Axis values print with four decimals, so 0.5 shows as 0.5000; button lines print True or
        // False.
        inputLog.AppendFormat("H/V      {0:f4} {1:f4}\n", input0H, input0V);
        inputLog.AppendFormat("Movement {0:f4} {1:f4}\n", inputMH, inputMV);
        inputLog.AppendFormat("Camera   {0:f4} {1:f4}\n", inputCH, inputCV);
        inputLog.AppendFormat("cameraLeftRotate {0}\n", inputCL);
        inputLog.AppendFormat("cameraRightRotate  {0}\n", inputCR);
        inputLog.AppendFormat("cameraReset {0}\n", inputCRs);
        inputLog.AppendFormat("Jump {0}\n", inputJ);
        inputLog.AppendFormat("Action {0}\n", inputA);
        inputLog.AppendFormat("Whistle {0}\n", inputW);
        inputLog.AppendFormat("MainMenu {0}\n", inputMM);
        inputLog.AppendFormat("DishMenu {0}\n", inputDM);
        inputLog.AppendFormat("ReturnToCafe {0}\n", inputRTC);
        inputLog.AppendFormat("Pause {0}\n", inputP);
        inputLog.AppendFormat("flapWings {0}\n", inputFW);
        inputLog.AppendFormat("dismount {0}\n", inputDS);

        // This uses the string name "Jump" rather than InputAlias and reacts only on the frame the
        // button goes down.
        if (cInput.GetButtonDown("Jump"))
        {
            cGUI.ToggleGUI();
        }
    }

    void OnGUI()
    {
        GUILayout.Label(inputLog.ToString());
    }

}
}
