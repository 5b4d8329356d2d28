/*
 * Draws a debug panel of toggles, one per AchievementID value, that show and change each
 * achievement's unlocked state through the AchievementService singleton. Each OnGUI pass does
 * nothing until SteamManager reports initialization. It then scales IMGUI from the guiScreenSize
 * design size to the real screen, lays the toggles out in a centered column and resets the GUI
 * matrix. Ticking a toggle unlocks its achievement and unticking clears it; an unchanged toggle
 * makes no service call.
 */
using UnityEngine;
using System;

namespace BRIMELIN {
/// <summary>
/// アチーブメントのテスト.
/// </summary>
public class AchievementTest : MonoBehaviour
{
    [SerializeField]
    Vector2 guiScreenSize = new Vector2(1600, 1200);    // GUIに表示するUI全体のサイズ
    [SerializeField, ReadOnly]
    Vector2 screenSize = Vector2.zero;                  // 現在のスクリーンサイズ
    [SerializeField, ReadOnly]
    Vector2 screenScale = Vector2.one;                  // GUIをスクリーンに合わせて拡大縮小する、比率

    // 実績ロック.
    bool achievement = true;

    void Start()
    {
        MouseCursor.EnableGUI = true;
    }

    void OnGUI()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // IMGUIのスケールを自動調整する
        screenSize = new Vector2(Screen.width, Screen.height);
        // Per-axis ratio of the real screen to the design size; an 800x600 window against
        // 1600x1200 gives (0.5, 0.5), so everything below is drawn at half size.
        screenScale = new Vector2(screenSize.x / guiScreenSize.x, screenSize.y / guiScreenSize.y);
        GUIUtility.ScaleAroundPivot(screenScale, Vector2.zero);

        IMGUIWindowOwner.EnableCustomGUISkin();

        var layout = new GUILayoutOption[]
        {
            GUILayout.MaxWidth(480f),
            GUILayout.MaxHeight(96f),
        };

        var areaSize = new Vector2(640, 1200);
        // Centered horizontally in design units, (1600 - 640) / 2 = 480, and starting 64 units
        // from the top.
        GUILayout.BeginArea(new Rect((guiScreenSize.x - areaSize.x) / 2, 64, areaSize.x, areaSize.y));
        {
            foreach (AchievementID achievement in Enum.GetValues(typeof(AchievementID)))
            {
                AchievementButton(achievement);
            }
        }
        GUILayout.EndArea();

        // Restores the unscaled matrix so the scale set above does not carry into other GUI
        // drawing.
        GUI.matrix = Matrix4x4.identity;
    }

    /// <summary>
    /// 実績ボタン
    /// </summary>
    void AchievementButton(AchievementID achievement)
    {
        string name = achievement.ToString();
        bool current = SingletonMonoBehaviour<AchievementService>.Instance.IsUnlocked(achievement);
        // The toggle is seeded from the service on every pass, so it always shows what IsUnlocked
        // reports rather than a locally held value.
        bool result = GUILayout.Toggle(current, name);

        if (result != current)
        {
            if (result)
            {
                SingletonMonoBehaviour<AchievementService>.Instance.Unlock(achievement);
            }
            else
            {
                SingletonMonoBehaviour<AchievementService>.Instance.Clear(achievement);
            }
        }
    }
}
}
