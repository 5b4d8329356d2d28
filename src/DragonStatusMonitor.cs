/*
 * Shows a debug-build-only IMGUI window labelled "DragonStatus" that reports the dragon's stamina,
 * health, physical ability and body colours. Start registers the window with the window owner and
 * subscribes to the scene sequencer, so the window is registered again each time OnStartedScenes
 * fires; OnDestroy removes that subscription. Each draw reads the DragonStatus singleton afresh,
 * so the window never holds stale values.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    public class DragonStatusMonitor : MonoBehaviour
    {
        void Start()
        {
            // In non-debug builds nothing is subscribed or registered, so the monitor stays inert.
            if (!Debug.isDebugBuild)
            { 
                return;
            }

            // The subscription is skipped when no sequencer exists, and the window is still
            // registered once below.
            if (!SingletonMonoBehaviour<SceneSequencer>.IsNullInstance) { 
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes += OnStartedScenes;
                }
            InitDebugWindow();
        }

        void Update()
        {
            // Per-frame work has no body beyond the build check; drawing happens only in
            // WindowCallBack.
            if (!Debug.isDebugBuild)
            {
                return;
            }
        }

        void OnDestroy()
        {
            // The guard mirrors Start, so a missing sequencer at teardown causes no error.
            if (!SingletonMonoBehaviour<SceneSequencer>.IsNullInstance)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes -= OnStartedScenes;
            }
        }

        /// <summary>
        /// ドラゴン画面遷移終了ハンドル.
        /// </summary>
        void OnStartedScenes()
        {
            InitDebugWindow();
        }

        /// <summary>
        /// デバッグウィンドウ初期化.
        /// </summary>
        void InitDebugWindow()
        {
            IMGUIWindowOwner owner = IMGUIWindowOwner.Instance;
            if (owner)
            {
                Vector2 ScreenSize = owner.GuiScreenSize;
                Vector2 WindowSize = new Vector2(400.0f, 120.0f);
                // The window sits at the left edge, 320 units down, 400 by 120 in size.
                Rect WindowRect = new Rect(0.0f, 320.0f, WindowSize.x, WindowSize.y);
                IMGUIWindowOwner.Entry entry = new IMGUIWindowOwner.Entry(WindowRect, "DragonStatus", WindowCallBack);
                owner.AddEntry(entry);
            }
        }

        /// <summary>
        /// ウィンドウ描画関数.
        /// </summary>
        /// <param name="windowID"></param>
        void WindowCallBack(int windowID)
        {
            // When no DragonStatus instance exists, no labels are drawn but the window can still
            // be dragged.
            DragonStatus dragon_status = SingletonMonoBehaviour<DragonStatus>.Instance;

            if (dragon_status != null)
            {
                // スタミナ情報.
                float current_stamina = dragon_status.GetStamina();
                float max_stamina = dragon_status.GetStaminaMax();
                // Current stamina is rounded to two decimals (12.345 shows as 12.35) while the
                // maximum uses default formatting.
                string str_stamina = "スタミナ : " + current_stamina.ToString("f2") + " / " + max_stamina;
                // 体力情報.
                int current_health = dragon_status.GetHealth();
                int max_health = dragon_status.GetHealthMax();
                string str_health = "体力 : " + current_health + " / " + max_health;

                int physical_ability = dragon_status.PhysicalAbility;
                
                // 体色情報
                DragonStatus.BodyPrimaryColor current_color = (DragonStatus.BodyPrimaryColor)System.Enum.ToObject(typeof(DragonStatus.BodyPrimaryColor), dragon_status.CurrentBodyColor);
                // A stored value with no named enum member prints as its number.
                DragonStatus.BodyPrimaryColor next_color = (DragonStatus.BodyPrimaryColor)System.Enum.ToObject(typeof(DragonStatus.BodyPrimaryColor), dragon_status.NextBodyColor);
                string str_current_color = "現在の体色:" + current_color.ToString();
                string str_next_color = "次の体色:" + next_color.ToString();

                int[] courlow_strage = dragon_status.BodyColorStrage;
                // Reads indices 0 to 4, so the array needs at least five entries or an
                // IndexOutOfRangeException is thrown.
                string str_bodycollow = "赤:" + courlow_strage[0] + " 青:" + courlow_strage[1] + " 緑:" + courlow_strage[2] + " 黒:" + courlow_strage[3] + " 白:" + courlow_strage[4];

                // スタミナ,体力 情報
                GUILayout.Label(string.Format(str_stamina + "  " + str_health));
                GUILayout.Label(string.Format("身体能力値 : {0}", physical_ability));
                GUILayout.Label(string.Format(str_current_color + "  " + str_next_color));
                GUILayout.Label(string.Format(str_bodycollow));
            }

            GUI.DragWindow();
        }
    }
}
