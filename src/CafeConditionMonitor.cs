/*
 * Debug builds get an IMGUI window named "Cafe" that shows the cafe's reputation and average
 * customer satisfaction as editable text fields. It also offers a button that copies the average
 * to every character's satisfaction, and lists the standard-reputation tier chosen for the current
 * main quest progress. Start registers the window once with IMGUIWindowOwner. WindowCallback then
 * runs on each GUI pass, reading from and writing straight into the CafeReputation singleton.
 */
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// 店舗評価デバッグ情報
    /// </summary>
    public class CafeConditionMonitor : MonoBehaviour
    {
        private void Start()
        {
            // Release builds return here, so no window is ever registered there.
            if (!Debug.isDebugBuild) return;

            var windowOwner = IMGUIWindowOwner.Instance;
            if (windowOwner)
            {
                var size = windowOwner.GuiScreenSize;
                var windowSize = new Vector2(300, 208);
                // The window sits flush with the right edge, 152 pixels above the bottom-aligned
                // position (3 × 48 + 8); e.g. on a 1920×1080 GUI screen the rect starts at (1620,
                // 720).
                var windowRect = new Rect(size.x - windowSize.x, size.y - windowSize.y - 3 * 48 - 8, windowSize.x, windowSize.y);
                IMGUIWindowOwner.Entry tmpIMGUIEntry = new IMGUIWindowOwner.Entry(windowRect, 
                    "Cafe", WindowCallback);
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
            GUILayout.Label("評判");
            var reputation = CafeReputation.Instance.Reputation;
            // The field is rebuilt from the stored value on every pass, so text that fails to
            // parse is not kept and the field shows the current value again on the next pass.
            string text = GUILayout.TextField(reputation.ToString());            
            // A successful parse is written back on every pass, even when the text was not edited.
            if (float.TryParse(text, out reputation))
            {
                CafeReputation.Instance.Reputation = reputation;
            }
            GUILayout.EndHorizontal();


            GUILayout.BeginHorizontal();
            GUILayout.Label("平均満足度");
            var customerSatisfaction = CafeReputation.Instance.AverageCustomerSatisfaction;
            string satisfaction = GUILayout.TextField(customerSatisfaction.ToString());
            bool changedSatisfaction = float.TryParse(satisfaction, out customerSatisfaction);
            if (changedSatisfaction) {
                CafeReputation.Instance.AverageCustomerSatisfaction = customerSatisfaction;
            }            
            GUILayout.EndHorizontal();

            // The button is enabled only when this pass's satisfaction text parsed, so an
            // unparseable entry cannot be pushed to all characters.
            GUI.enabled = changedSatisfaction;
            if (GUILayout.Button("全員の満足度へ反映"))
            {
                CharacterConditionRepository.Instance.SetAllCharacterSatisfaction(customerSatisfaction);
            }
            // Restoring GUI.enabled keeps the labels below and other windows interactive.
            GUI.enabled = true;

            var sr = CafeEvaluator.Instance.GetStandardReputation(QuestConditionRepository.Instance.MainQuestCurrentTaskProgress);
            GUILayout.Label(string.Format("StandardReputation {0}/{1}", 
                sr.no, CafeEvaluator.Instance.GetStandardReputationList().list.Count-1));
            GUILayout.Label(string.Format(" prg {0} sr {1} ss {2}",
                sr.mainQuestProgress, sr.reputation, sr.satisfaction));
            GUILayout.Label(string.Format(" rep {0},{1} sat {2},{3}",
                sr.minReputation, sr.maxReputation, sr.minSatisfaction, sr.maxSatisfaction));

            GUI.DragWindow();
        }
    }
}
