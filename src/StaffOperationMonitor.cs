/*
 * Debug-build-only IMGUI window for forcing staff operation outcomes on the
 * StaffOperationEvaluator singleton. Start builds a white and a gray label style and registers
 * WindowCallback with IMGUIWindowOwner. On each GUI pass, the callback writes the chosen trouble
 * mode into the evaluator. For each category, it also writes the evaluate mode, the
 * fixed-selection flag and the fixed operation number.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class StaffOperationMonitor : MonoBehaviour
    {
        private GUIStyle guiStyle;
        private GUIStyle guiStyleGray;

        private void Start()
        {
            if (Debug.isDebugBuild == false)
            {
                return;
            }

            IMGUIWindowOwner guiWindow = IMGUIWindowOwner.Instance;
            if (guiWindow)
            {
                Vector2 screen = guiWindow.GuiScreenSize;

                GUIStyleState stateWhite = new GUIStyleState();
                stateWhite.textColor = Color.white;
                guiStyle = new GUIStyle();
                guiStyle.fontSize = 14;
                guiStyle.wordWrap = false;
                guiStyle.normal = stateWhite;
                guiStyle.alignment = TextAnchor.MiddleLeft;

                GUIStyleState stateGray = new GUIStyleState();
                stateGray.textColor = Color.gray;
                guiStyleGray = new GUIStyle();
                guiStyleGray.fontSize = 14;
                guiStyleGray.wordWrap = false;
                guiStyleGray.normal = stateGray;
                guiStyleGray.alignment = TextAnchor.MiddleLeft;

                Vector2 winSize = new Vector2(300f, 144f);
                // Same x as the Staff condition window, with its bottom edge 80 units above the
                // screen bottom so it sits directly above that window.
                Rect window = new Rect(400f, screen.y - 80f - winSize.y, winSize.x, winSize.y);

                string title = "StaffOperation";

                IMGUIWindowOwner.Entry entry = new IMGUIWindowOwner.Entry(window, title, WindowCallback);

                guiWindow.AddEntry(entry);
            }
        }

        private void Update()
        {
            if (Debug.isDebugBuild == false)
            {
                return;
            }
        }

        private void WindowCallback(int windowID)
        {
            GUILayout.BeginHorizontal();

            GUILayout.Label("トラブル");

            int troubleModeIndex = (int)SingletonMonoBehaviour<StaffOperationEvaluator>.Instance.troubleMode;
            string[] troubleModeTexts = { "通常", "なし", "常時" };
            // SelectionGrid works on indices, so the mode is cast to int and back; the three
            // labels map by position to TroubleMode values 0 to 2.
            SingletonMonoBehaviour<StaffOperationEvaluator>.Instance.troubleMode = (StaffOperationEvaluator.TroubleMode)GUILayout.SelectionGrid(
                    troubleModeIndex, troubleModeTexts, 3,
                    GUILayout.ExpandWidth(false), GUILayout.MinHeight(24f));

            GUILayout.EndHorizontal();

            var monitorCategories = SingletonMonoBehaviour<StaffOperationEvaluator>.Instance.staffOperationCategories;
            foreach (var category in monitorCategories)
            {
                GUILayout.BeginHorizontal();

                // Only the first character of the category name is shown, in a 24-wide cell.
                GUILayout.Label(category.GetName().Substring(0, 1), new GUILayoutOption[] { GUILayout.Width(24) });

                int index = (int)category.evaluateMode;
                string[] texts = { "N", "S", "F" };
                category.evaluateMode = (StaffOperationEvaluator.CategoryCondition.EvaluateMode)GUILayout.SelectionGrid(
                        index, texts, 3,
                        GUILayout.ExpandWidth(false), GUILayout.MinHeight(24f));

                category.fixedSelection = GUILayout.Toggle(category.fixedSelection, string.Empty, new GUILayoutOption[] { GUILayout.Width(12) });

                int operationNoIndex = category.fixedSelectOperationNo;
                if (GUILayout.Button("<", GUILayout.ExpandWidth(false)))
                {
                    operationNoIndex--;
                }
                if (GUILayout.Button(">", GUILayout.ExpandWidth(false)))
                {
                    operationNoIndex++;
                }
                // Clamped to the category's operation list, so stepping past either end stays on
                // the first or last operation.
                category.fixedSelectOperationNo = Mathf.Clamp(operationNoIndex, 0, category.operations.Count - 1);

                string name = category.FixedSelectOperationName();

                // The name is white only when fixed selection is on and the mode read before this
                // pass's grid input was index 2, the third button; otherwise it is gray.
                GUILayout.Label(name, (category.fixedSelection && index == 2) ? guiStyle : guiStyleGray, new GUILayoutOption[] { GUILayout.Width(72) });

                GUILayout.EndHorizontal();
            }

            GUI.DragWindow();
        }
    }
}
