/*
 * In debug builds, adds a draggable IMGUI window that shows the current graphics settings and lets
 * you change many of them at runtime. Start registers the window with IMGUIWindowOwner. It also
 * subscribes to SceneSequencer.OnStartedScenes so the window is registered again each time scenes
 * start, and OnDestroy removes that subscription. On each GUI pass, WindowCallBack draws a scroll
 * view and calls the helper methods in a fixed order. Each helper reads a QualitySettings or
 * Screen value, shows it as a selection grid, slider or buttons, and writes back only when the
 * user's choice differs from the current value.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
    public class GraphicsOptionsMonitor : MonoBehaviour
    {
        /// <summary>
        /// Index into Screen.resolutions chosen with the &lt; and &gt; buttons; it persists between
        /// GUI passes and is clamped to the list's range on every draw.
        /// </summary>
        int resolutionIndex;
        /// <summary>
        /// GUILayout.BeginScrollView returns the updated position each pass, so it must be stored
        /// here to keep the scroll offset between repaints.
        /// </summary>
        Vector2 scrollViewPosition = Vector2.zero;

        void Start()
        {
            // Release builds return before subscribing or creating the window, so the component
            // does nothing there.
            if (!Debug.isDebugBuild)
            {
                return;
            }
            // The subscription is made only when the sequencer singleton exists; the window is
            // still registered once below either way.
            if (!SingletonMonoBehaviour<SceneSequencer>.IsNullInstance)
            {
                SceneSequencer.Instance.OnStartedScenes += OnStartedScenes;
            }

            InitDebugWindow();
        }

        void Update()
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }
        }

        void OnDestroy()
        {
            // Uses the same IsNullInstance guard as Start; removing a handler that was never added
            // to a C# event has no effect, so this is harmless in release builds.
            if (!SingletonMonoBehaviour<SceneSequencer>.IsNullInstance)
            {
                SceneSequencer.Instance.OnStartedScenes -= OnStartedScenes;
            }
        }

        /// <summary>
        /// Raised by SceneSequencer after scenes start; adds a fresh window entry through the same
        /// path Start uses.
        /// </summary>
        private void OnStartedScenes()
        {
            InitDebugWindow();
        }

        /// <summary>
        /// Places a 600 by 800 window at x 0, y 320 and hands WindowCallBack to the owner, which
        /// calls it to draw the window contents.
        /// </summary>
        private void InitDebugWindow()
        {
            var guiWindowOwner = IMGUIWindowOwner.Instance;
            // Unity's object bool check is false for a null or destroyed owner, in which case no
            // window is added.
            if (guiWindowOwner)
            {
                var screen = guiWindowOwner.GuiScreenSize;

                var size = new Vector2(600f, 800f);
                var pos = new Rect(0, 320f, size.x, size.y);

                var entry = new IMGUIWindowOwner.Entry(pos, "GraphicsOptions", WindowCallBack, 1);
                guiWindowOwner.AddEntry(entry);

            }
        }

        /// <summary>
        /// Controls are drawn top to bottom in this call order. The trailing GUI.DragWindow with no
        /// arguments makes the whole window area a drag handle.
        /// </summary>
        void WindowCallBack(int windowID)
        {
            GUILayout.BeginVertical();
            scrollViewPosition = GUILayout.BeginScrollView(scrollViewPosition);
            ScreenResolution();
            QualityLevel();
            SetAnisotropicFiltering();
            SetAliasing();
            GUILayout.Label(string.Format("asyncUploadBufferSize {0}", QualitySettings.asyncUploadBufferSize));
            GUILayout.Label(string.Format("asyncUploadTimeSlice {0}", QualitySettings.asyncUploadTimeSlice));
            GUILayout.Label(string.Format("billboardsFaceCameraPosition {0}", QualitySettings.billboardsFaceCameraPosition));
            GUILayout.Label(string.Format("blendWeights {0}", QualitySettings.blendWeights));
            GUILayout.Label(string.Format("desiredColorSpace {0}", QualitySettings.desiredColorSpace.ToString()));
            GUILayout.Label(string.Format("lodBias {0}", QualitySettings.lodBias));
            MasterTextureLimit();
            GUILayout.Label(string.Format("maximumLODLevel {0}", QualitySettings.maximumLODLevel));
            GUILayout.Label(string.Format("particleRaycastBudget {0}", QualitySettings.particleRaycastBudget));
            GUILayout.Label(string.Format("pixelLightCount {0}", QualitySettings.pixelLightCount));
            GUILayout.Label(string.Format("realtimeReflectionProbes {0}", QualitySettings.realtimeReflectionProbes));
            GUILayout.Label(string.Format("shadowCascade2Split {0}", QualitySettings.shadowCascade2Split));
            GUILayout.Label(string.Format("shadowCascade4Split {0}", QualitySettings.shadowCascade4Split));
            GUILayout.Label(string.Format("shadowCascades {0}", QualitySettings.shadowCascades));
            ShadowDistance();
            GUILayout.Label(string.Format("shadowNearPlaneOffset {0}", QualitySettings.shadowNearPlaneOffset));
            GUILayout.Label(string.Format("shadowResolution {0}", QualitySettings.shadowResolution));
            SetSoftVegetation();
            VSync();
            CInputShowOption();

            GUILayout.EndVertical();
            GUILayout.EndScrollView();
            GUI.DragWindow();
        }

        /// <summary>
        /// Shows every quality level name in a grid of four per row. For example, if level 2 is
        /// current and the user clicks the fifth name, result is 4 and SetQualityLevel(4, true) is
        /// called; passing true also applies changes Unity marks as expensive.
        /// </summary>
        void QualityLevel()
        {
            string[] names = QualitySettings.names;

            GUILayout.BeginVertical();
            GUILayout.Label("QualityLevel");
            GUILayout.BeginHorizontal();

            var level = QualitySettings.GetQualityLevel();
            var result = GUILayout.SelectionGrid(level, names, 4);
            if (level != result)
            {
                QualitySettings.SetQualityLevel(result, true);
            }

            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// The labels are in the order of the AnisotropicFiltering enum values (Disable 0, Enable
        /// 1, ForceEnable 2), so the grid index casts directly to and from the enum.
        /// </summary>
        void SetAnisotropicFiltering()
        {
            GUILayout.BeginVertical();
            GUILayout.Label("anisotropicFiltering");
            string[] texts = new string[] {"Disable", "Enable", "ForceEnable"};
            var value = (int) QualitySettings.anisotropicFiltering;
            var result = GUILayout.SelectionGrid(value, texts, 4);
            if (value != result)
            {
                QualitySettings.anisotropicFiltering = (AnisotropicFiltering) result;
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Maps the sample count to a grid index by string lookup. For example, antiAliasing 4
        /// becomes "4", which is index 2; clicking "8" gives index 3, which is parsed back to 8 and
        /// assigned. A count not in the list gives index -1, so no cell is highlighted until one is
        /// clicked.
        /// </summary>
        void SetAliasing()
        {
            GUILayout.BeginVertical();
            GUILayout.Label("antiAliasing");
            string[] texts = new string[] {"0", "2", "4", "8"};
            var valueStr = QualitySettings.antiAliasing.ToString();
            var value = System.Array.IndexOf(texts, valueStr);
            var result = GUILayout.SelectionGrid(value, texts, 4);
            if (value != result)
            {
                var s  = texts[result];
                var i = int.Parse(s);
                QualitySettings.antiAliasing = i;
            }

            GUILayout.EndVertical();
        }

        /// <summary>
        /// The slider covers 0 to 100 only. The label above it still shows the real value if it was
        /// set outside that range elsewhere.
        /// </summary>
        void ShadowDistance()
        {
            GUILayout.BeginVertical();
            GUILayout.Label(string.Format("shadowDistance {0}", QualitySettings.shadowDistance.ToString()));
            var result = GUILayout.HorizontalSlider(QualitySettings.shadowDistance, 0, 100f);
            if (result != QualitySettings.shadowDistance)
            {
                QualitySettings.shadowDistance = result;
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// vSyncCount is used directly as the grid index, so the labels 0, 1 and 2 match their
        /// positions.
        /// </summary>
        void VSync()
        {
            GUILayout.BeginVertical();
            GUILayout.Label("vSync Count");
            var value = QualitySettings.vSyncCount;
            string[] texts = new string[] {"0", "1", "2"};

            var result = GUILayout.SelectionGrid(value, texts, 4);
            if (value != result)
            {
                QualitySettings.vSyncCount = result;
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Here too the value is used directly as the index. Unity's masterTextureLimit 0 means
        /// full-resolution textures, 1 half and 2 quarter.
        /// </summary>
        void MasterTextureLimit()
        {
            GUILayout.BeginVertical();
            GUILayout.Label("MasterTextureLimit");

            var value = QualitySettings.masterTextureLimit;
            string[] texts = new string[] {"0", "1", "2"};

            var result = GUILayout.SelectionGrid(value, texts, 4);
            if (value != result)
            {
                QualitySettings.masterTextureLimit = result;
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// The &lt; and &gt; buttons step the index, and it is then clamped. For example, with 5
        /// resolutions at index 4, pressing &gt; gives 5, which is clamped back to 4. Apply keeps
        /// the current full-screen state. Below the row, the index and the chosen resolution are
        /// shown, followed by a Window/Full toggle.
        /// </summary>
        void ScreenResolution()
        {
            var resolutions = Screen.resolutions;

            GUILayout.BeginHorizontal();
            GUILayout.Label("Resolution");
            if (GUILayout.Button("<"))
            {
                resolutionIndex -= 1;
            }
            if (GUILayout.Button(">"))
            {
                resolutionIndex += 1;
            }
            resolutionIndex = Mathf.Clamp(resolutionIndex, 0, resolutions.Length -1);

            if (GUILayout.Button("Applay"))
            {
                Screen.SetResolution(resolutions[resolutionIndex].width, resolutions[resolutionIndex].height, Screen.fullScreen);
            }

            GUILayout.EndHorizontal();
            GUILayout.Label(string.Format("{0}, {1}", resolutionIndex, resolutions[resolutionIndex].ToString()));

            string[] texts = new string[] {"Window", "Full"};
            // Full screen maps to grid index 1 and windowed to 0; choosing the other cell sets
            // Screen.fullScreen to match.
            int value = Screen.fullScreen ? 1 : 0;

            var result = GUILayout.SelectionGrid(value, texts, 4);
            if (value != result)
            {
                Screen.fullScreen = result == 0 ? false : true;
            }
        }

        void SetSoftVegetation()
        {
            GUILayout.BeginVertical();
            GUILayout.Label("softVegetation");
            string[] texts = new string[] {"Disable", "Enable"};
            var value = QualitySettings.softVegetation ? 1 : 0;
            var result = GUILayout.SelectionGrid(value, texts, 4);
            if (value != result)
            {
                QualitySettings.softVegetation = result == 0 ? false : true;
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Opens the input configuration GUI through cGUI.ShowInputGUI.
        /// </summary>
        void CInputShowOption()
        {
            if (GUILayout.Button("CInputShowGUI"))
            {
                cGUI.ShowInputGUI();
            }
        }
    }
}
