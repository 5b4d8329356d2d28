/*
 * Draws, in debug builds only, a draggable IMGUI window listing the orders OrderHistory has not
 * marked evaluated, newest first. Start builds the text style and registers WindowCallback with
 * IMGUIWindowOwner, which calls it to draw. Each row joins the order's customer type, customer,
 * recipe, points and evaluation with the customer's current satisfaction and CafeEvaluator's
 * converted satisfaction.
 */
using UnityEngine;
using System.Text;
using System.Linq;

namespace BRIMELIN
{
    public class OrderHistoryMonitor : MonoBehaviour
    {
        GUIStyle guiStyle;
        Vector2 scrollViewPosition = Vector2.zero;
        StringBuilder stringBuilder = new StringBuilder(128);

        void Start()
        {
            if(!Debug.isDebugBuild) {
                return;
            }

            var owner = IMGUIWindowOwner.Instance;
            if(owner) {
                var screenSize = owner.GuiScreenSize;
                var stateBackground = new GUIStyleState();
                stateBackground.textColor = Color.white;
                guiStyle = new GUIStyle() {
                    fontSize = 14,
                    wordWrap = false,
                    normal = stateBackground,
                };

                var windowSize = new Vector2(400, 176);
                // Anchors the 400x176 window at the left edge, its bottom 80 pixels above the
                // bottom of the GUI screen.
                var windowRect = new Rect(0, screenSize.y - windowSize.y - 80, windowSize.x, windowSize.y);
                var entry = new IMGUIWindowOwner.Entry(windowRect, "OrderHistory", WindowCallback);
                owner.AddEntry(entry);
            }
        }

        void Update()
        {
            if(!Debug.isDebugBuild) {
                return;
            }
        }

        void WindowCallback(int windowID)
        {
            var cafeEvaluator = SingletonMonoBehaviour<CafeEvaluator>.Instance;

            scrollViewPosition = GUILayout.BeginScrollView(scrollViewPosition);
            // FindUnevaluateOrders returns a fresh list, so reversing it to show newest first
            // leaves history untouched.
            var workUserStamps = SingletonMonoBehaviour<OrderHistory>.Instance.FindUnevaluateOrders();
            workUserStamps.Reverse();
            // Rows count down from Count-1, so the oldest unevaluated order reads 00; three orders
            // show 02, 01, 00 from top to bottom.
            var count = workUserStamps.Count - 1;
            foreach(var data in workUserStamps) {
                var charCondition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(data.customer);
                // A customer without a condition record shows satisfaction 0.
                var satisfaction = (charCondition != null) ? charCondition.Satisfaction : 0;
                var evaluationStr = (data.evaluation != null) ? data.evaluation.importName : "未評価エラー";
                var customerStr = (data.customer != null) ? data.customer.importName : "お客不明";
                var typeStr = (data.customer != null) ? data.customer.customerType.importName : "不明";
                var recipeStr = (data.ateDish != null) ? ((data.ateDish.Recipe != null) ? data.ateDish.Recipe.importName : "レシピ不明") : "NULL";
                // Empties the reused builder so each row starts blank.
                stringBuilder.Length = 0;
                stringBuilder.AppendFormat("{0:d2},{1},{2},{3},{4:d2},{5},{6:f2},{7:f2}", count, typeStr, customerStr, recipeStr, data.evaluatedPoint, evaluationStr, satisfaction, cafeEvaluator.EvaluatedPointToSatisfaction(data));
                count--;   

                GUILayout.Label(stringBuilder.ToString(), guiStyle);
            }
            GUILayout.EndScrollView();
            GUI.DragWindow();
        }
    }
}
