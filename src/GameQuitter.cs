/*
 * Shows a centered confirmation dialog with Unity's immediate-mode GUI while a flag is set. Yes
 * quits the application and No hides the dialog again.
 */
namespace BRIMELIN
{
    public class GameQuitter : SingletonMonoBehaviour<GameQuitter>
    {
        /// <summary>
        /// While this is false, OnGUI returns at once and draws nothing. The No button sets it back
        /// to false.
        /// </summary>
        private bool isVisibleDialog = false;

        private void Start()
        {
        }

        private void Update()
        {
        }

        private void OnGUI()
        {
            if (!isVisibleDialog)
            {
                return;
            }

            var dialogSize = new UnityEngine.Vector2(180, 64);

            // Centers the group on screen. For example, on a 1920x1080 screen its origin is
            // ((1920-180)/2, (1080-64)/2) = (870, 508).
            UnityEngine.GUI.BeginGroup(
                    new UnityEngine.Rect(
                        (UnityEngine.Screen.width - dialogSize.x) / 2,
                        (UnityEngine.Screen.height - dialogSize.y) / 2,
                        dialogSize.x, dialogSize.y));

            UnityEngine.GUI.Box(new UnityEngine.Rect(0, 0, dialogSize.x, dialogSize.y), "Quit the application?");

            // The buttons sit below the box title at y 32 and are inset 8 pixels on each side, so
            // the two buttons share 164 pixels of width.
            UnityEngine.GUILayout.BeginArea(new UnityEngine.Rect(8, 32, dialogSize.x - 16, 32));

            UnityEngine.GUILayout.BeginHorizontal();

            {
                if (UnityEngine.GUILayout.Button("Yes"))
                {
                    this.Quit();
                }

                if (UnityEngine.GUILayout.Button("No"))
                {
                    this.isVisibleDialog = false;
                }
            }

            // The End calls close the Begin calls in reverse order (horizontal, area, group), so
            // the GUI layout stays balanced.
            UnityEngine.GUILayout.EndHorizontal();

            UnityEngine.GUILayout.EndArea();

            UnityEngine.GUI.EndGroup();
        }

        private void Quit()
        {
            // このゲームを終了するか。
            UnityEngine.Application.Quit();
        }
    }
}
