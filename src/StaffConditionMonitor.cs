/*
 * Debug-build-only IMGUI window for inspecting and editing one staff member's runtime
 * StaffCondition. Start registers WindowCallback with the IMGUIWindowOwner singleton. The callback
 * then reads StaffConditionRepository's list and picks an entry by the serialized index. It writes
 * the cafe-work flag, experience and trouble state straight back into that condition. Level edits
 * are turned into experience through the staff's StaffLevel table, so experience is the stored
 * value and the level shown is derived from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
    public class StaffConditionMonitor : MonoBehaviour
    {
        /// <summary>
        /// Index into the repository list, kept between passes and re-clamped on every draw.
        /// </summary>
        [SerializeField]
        private int staffNo;

        private void Start()
        {
            // Outside development builds no window is registered, so WindowCallback never runs.
            if (Debug.isDebugBuild == false)
            {
                return;
            }

            IMGUIWindowOwner guiWindow = IMGUIWindowOwner.Instance;
            if (guiWindow)
            {
                Vector2 screen = guiWindow.GuiScreenSize;

                Vector2 winSize = new Vector2(300f, 336f);
                // The window is anchored 80 units above the bottom of the GUI screen space, and
                // StaffOperationMonitor stacks its window directly above this one.
                Rect window = new Rect(400f, screen.y - 80f, winSize.x, winSize.y);

                string title = "Staff";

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
            List<StaffCondition> list = SingletonMonoBehaviour<StaffConditionRepository>.Instance.GetList();

            GUILayout.BeginHorizontal();

            // 従業員NO選択
            GUILayout.Label(string.Format("{0}/{1}", staffNo, list.Count - 1), GUILayout.ExpandWidth(false));
            if (GUILayout.Button("<", GUILayout.ExpandWidth(false)))
            {
                staffNo--;
            }
            if (GUILayout.Button(">", GUILayout.ExpandWidth(false)))
            {
                staffNo++;
            }
            // Clamping after the buttons keeps stepping inside the list; with 5 staff, pressing >
            // at 4 gives 5, which is clamped back to 4.
            staffNo = Mathf.Clamp(staffNo, 0, list.Count - 1);

            // 従業員情報取得
            StaffCondition staffCondition = list[staffNo];

            // The toggle result is written every pass, so the cafe-work flag that
            // TryReserveOrderAndUnoccupy checks follows the checkbox at once.
            staffCondition.EnableCafeWork = GUILayout.Toggle(staffCondition.EnableCafeWork, string.Format("{0} ", staffCondition.staff.importName));

            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();

            // レベル
            StaffStatusByLevel statusByLevel = staffCondition.GetStatus();
            GUILayout.Label(string.Format("Lv {0:00}", statusByLevel.level));

            // Level is edited on a local copy and committed only when it changes, by setting
            // experience to the chosen level's threshold.
            int level = statusByLevel.level;
            if (GUILayout.Button("-", GUILayout.ExpandWidth(false)))
            {
                level--;
            }
            if (GUILayout.Button("+", GUILayout.ExpandWidth(false)))
            {
                level++;
            }
            level = Mathf.Clamp(level, 0, staffCondition.staff.level.MaxLevel);

            if (level != statusByLevel.level)
            {
                // FindLevelStatus returns the first row for 0 or below and the last row when no
                // earlier row matches the level.
                statusByLevel = staffCondition.staff.level.FindLevelStatus(level);
                staffCondition.SetExperience(statusByLevel.requirementExperiences);
            }

            // 経験値
            int experiencePoint = staffCondition.ExperiencePoint;
            string buf = GUILayout.TextField(experiencePoint.ToString());
            // A parsable edit is applied at once and the status re-derived; unparsable text leaves
            // the stored experience and restores the local value from it.
            if (int.TryParse(buf, out experiencePoint))
            {
                staffCondition.SetExperience(experiencePoint);
                
                statusByLevel = staffCondition.GetStatus();
            }
            else
            {
                experiencePoint = staffCondition.ExperiencePoint;
            }

            StaffStatusByLevel nextStatusByLevel = staffCondition.staff.level.FindLevelStatus(statusByLevel.level + 1);
            GUILayout.Label(string.Format("/{1:0000}", staffCondition.ExperiencePoint, nextStatusByLevel.requirementExperiences));

            if (GUILayout.Button("-", GUILayout.ExpandWidth(false)))
            {
                experiencePoint--;
            }
            if (GUILayout.Button("+", GUILayout.ExpandWidth(false)))
            {
                experiencePoint++;
            }
            // Applied every pass, so each +/- press moves experience by one point and the level is
            // re-derived on the next pass.
            staffCondition.SetExperience(experiencePoint);

            GUILayout.EndHorizontal();

            // 操作
            string lastOperationName = staffCondition.LastOperation != null ? staffCondition.LastOperation.importName : "なし";
            GameTime lastGameTime = new GameTime();
            GameTime nextGameTime = new GameTime();
            GameTime addGameTimeByTrouble = new GameTime();
            GameTime addGameTime = new GameTime();
            if (staffCondition.LastOperation)
            {
                lastGameTime = staffCondition.LastOperation.time;
                addGameTimeByTrouble = staffCondition.LastOperation.addTimeOnTrouble;
                addGameTime = staffCondition.LastOperation.addTime;
            }
            nextGameTime = staffCondition.GetOperationTime();

            // 失敗率
            float failRate = staffCondition.InTrouble ? statusByLevel.operationFailRateOnTrouble : statusByLevel.operationFailRate;

            GUILayout.BeginHorizontal();

            // トラブル状態
            bool isTroubled = GUILayout.Toggle(staffCondition.InTrouble, "Trouble");
            // Toggle returns the current value every pass, so SetTrouble is called only on an
            // actual change.
            if (isTroubled != staffCondition.InTrouble)
            {
                staffCondition.SetTrouble(isTroubled);
            }

            // リセット
            if (GUILayout.Button("Reset"))
            {
                staffCondition.ResetAdditionals();
            }

            GUILayout.EndHorizontal();
            // Rates are fractions scaled to percent; a failRate of 0.1 plus an AddFailRate of 0.05
            // shows FR 15% (+05%).
            GUILayout.Label(string.Format("FR  {0:00}% (+{1:00}%)", (failRate + staffCondition.AddFailRate) * 100f, staffCondition.AddFailRate * 100f));
            GUILayout.Label(string.Format(" N  {0:00}% T {1:00}%", statusByLevel.operationFailRate * 100f, statusByLevel.operationFailRateOnTrouble * 100f));
            GUILayout.Label(string.Format("TR  {0:00}% ({1:00}% +{2:00}%)", (statusByLevel.troubleTransitionRate + staffCondition.AddTrobuleRiseRate) * 100f, statusByLevel.troubleTransitionRate * 100f, staffCondition.AddTrobuleRiseRate * 100f));
            GUILayout.Label(string.Format("OP  {0}", lastOperationName));
            GUILayout.Label(string.Format(" TIM {0} (+{1})", nextGameTime.ToString(), staffCondition.AddTime.ToString()));
            GUILayout.Label(string.Format(" OPT {0} ", lastGameTime.ToString()));
            GUILayout.Label(string.Format(" NAT {0} TAT {1}", addGameTime.ToString(), addGameTimeByTrouble.ToString()));

            // Called last so the controls above get their input before the window body is used for
            // dragging.
            GUI.DragWindow();
        }
    }
}
