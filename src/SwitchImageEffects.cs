/*
 * A debug-build tool that switches every script component on the main camera on or off, either
 * with number keys or from a draggable IMGUI window. Start collects the components once and
 * registers the window with IMGUIWindowOwner. Update handles the keys, and WindowCallback draws
 * one toggle per component.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class SwitchImageEffects : MonoBehaviour
    {

        MonoBehaviour[] effects;

        //ON/OFF切り替えに使用するキー登録箇所
        [SerializeField]
        KeyCode[] keysOnOff = new KeyCode[]
        {
			KeyCode.Alpha1,
			KeyCode.Alpha2,
			KeyCode.Alpha3,
			KeyCode.Alpha4,
			KeyCode.Alpha5,
			KeyCode.Alpha6,
			KeyCode.Alpha7,
			KeyCode.Alpha8,
			KeyCode.Alpha9,
        };
        //全てのImageEffectsを一括でON/OFFにするキー
        [SerializeField]
        KeyCode keyOnOffAll = KeyCode.Alpha0;
        Vector2 scrollViewPosition = Vector2.zero;

        // Use this for initialization
        void Start()
        {
            if (!Debug.isDebugBuild)
                return;

            var mainCamera = Camera.main.gameObject;
            // Collects all MonoBehaviours on the camera, not only image effects, in component
            // order. That order decides which key maps to which component.
            effects = mainCamera.GetComponents<MonoBehaviour>();

			var windowOwner = IMGUIWindowOwner.Instance;
            if (windowOwner)
            {
                var screenSize = windowOwner.GuiScreenSize;
                // Anchors the window to the bottom-right corner. With a 1920×1080 GUI screen, the
                // rect starts at (1620, 840).
                var windowSize = new Vector2(300, 240);
                Rect windowRect
                    = new Rect
                    (
                        screenSize.x - windowSize.x,
                        screenSize.y - windowSize.y,
                        windowSize.x,
                        windowSize.y
                    );

                var entry = new IMGUIWindowOwner.Entry(windowRect, "Switch ImageEffects", WindowCallback);
                windowOwner.AddEntry(entry);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (!Debug.isDebugBuild)
                return;

            for (int i = 0; i < keysOnOff.Length; i++)
            {
                // Key i toggles the i-th component, and keys past the component count are ignored.
                // For example, with 3 components only keys 1 to 3 act.
                if (Input.GetKeyDown(keysOnOff[i]) && i < effects.Length)
                {
                    var comp = effects[i];
                    comp.enabled = !comp.enabled;
                }
            }

            if (Input.GetKeyDown(keyOnOffAll))
            {
                // Inverts each component separately, so a mix of on and off stays mixed, only
                // flipped.
                foreach (var comp in effects)
                {
                    comp.enabled = !comp.enabled;
                }
            }
        }

        void WindowCallback(int windowID)
        {
            scrollViewPosition = GUILayout.BeginScrollView(scrollViewPosition);

            foreach (var comp in effects)
            {
                // Each toggle writes straight back to enabled, so a click changes the component at
                // once.
                comp.enabled = GUILayout.Toggle(comp.enabled, comp.GetType().Name);
            }

            GUILayout.EndScrollView();
            GUI.DragWindow();
        }
    }
}
