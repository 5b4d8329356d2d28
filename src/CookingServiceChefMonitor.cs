/*
 * Debug builds get an IMGUI window with a three-way selection grid that sets the chef's food-use
 * mode. The window is placed one window width left of the bottom-right corner; on a 1920×1080 GUI
 * screen it starts at (1320, 1032).
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BRIMELIN
{
    /// <summary>
    /// 料理厨房デバッグ情報
    /// </summary>
    internal class CookingServiceChefMonitor : MonoBehaviour
    {
        private void Start()
        {
            if (!Debug.isDebugBuild) return;

            var windowOwner = IMGUIWindowOwner.Instance;
            if (windowOwner)
            {
                var size = windowOwner.GuiScreenSize;
                var windowSize = new Vector2(300, 48);
                var windowRect = new Rect(size.x - windowSize.x-windowSize.x, size.y - windowSize.y, windowSize.x, windowSize.y);
                var guiTitle = "CookingServiceChef";
                IMGUIWindowOwner.Entry tmpIMGUIEntry = new IMGUIWindowOwner.Entry(windowRect, guiTitle, WindowCallback);
                windowOwner.AddEntry(tmpIMGUIEntry);
            }
        }

        private void Update()
        {
            if (!Debug.isDebugBuild) return;
        }

        private void WindowCallback(int windowID)
        {
            GUILayout.BeginHorizontal();
            {
                GUILayout.Label("食材消費");
                //厨房ブロック 食材使用モード
                int foodStaffUseModeSelected = (int)CookingServiceChef.Instance.foodStaffUseMode;
                // The grid index is cast straight to FoodStaffUseMode, so these labels must stay
                // in the order of the enum's values 0 to 2.
                string[] foodStaffUseModeEntryNames = new string[] {"通常","無限","空"};
                // The mode is written back on every GUI pass, even when the selection has not
                // changed.
                CookingServiceChef.Instance.foodStaffUseMode = (CookingServiceChef.FoodStaffUseMode)GUILayout.SelectionGrid(foodStaffUseModeSelected, foodStaffUseModeEntryNames, 3);
            }
            GUILayout.EndHorizontal();

            GUI.DragWindow();
        }
    }
}
