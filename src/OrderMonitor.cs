/*
 * Draws, in debug builds only, a draggable IMGUI window listing every live order held by
 * OrderRepository. Start registers WindowCallback with IMGUIWindowOwner, which calls it to draw.
 * Each row shows the ID, the customer, the order list, the character that last took the order, the
 * customer's last ordered recipe, the ordered and served recipes, the staff-service value and the
 * evaluation.
 */
using UnityEngine;
using System.Text;

namespace BRIMELIN
{
    public class OrderMonitor : MonoBehaviour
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
                // Sits one window height, 176 pixels, above the OrderHistory window, so the two
                // stack at the bottom left without overlapping.
                var windowRect = new Rect(0, screenSize.y - windowSize.y - 80 - 176, windowSize.x, windowSize.y);
                var entry = new IMGUIWindowOwner.Entry(windowRect, "Order", WindowCallback);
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
            var orders = SingletonMonoBehaviour<OrderRepository>.Instance.GetList();
            foreach(var order in orders){
                // Stays null for an order without a customer and then prints as None.
                Recipe lastOrderedRecipe = null;
                if(order.customer != null) {
                    var condition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find(order.customer);
                    lastOrderedRecipe = condition.LastOrderedRecipes;
                }
                // Each displayed name drops a fixed count of leading characters (5, 4 or 6); a
                // missing object prints None.
                var customerName = (order.customer != null) ? order.customer.name.Substring(5) : "None";
                var orderListName = (order.orderList != null) ? order.orderList.name.Substring(4) : "None";
                var takenName = (order.lastTakenCharacter != null) ? order.lastTakenCharacter.name.Substring(5) : "None";
                var lastOrderedRecipeName = (lastOrderedRecipe != null) ? lastOrderedRecipe.name.Substring(6) : "None";
                var orderDishName = (order.orderDish != null) ? order.orderDish.Recipe.name.Substring(6) : "None";
                var serveDishName = (order.serveDish != null) ? order.serveDish.Recipe.name.Substring(6) : "None";

                var evaluationStr = (order.evaluation != null) ? order.evaluation.importName : "未評価";
                stringBuilder.Length = 0;
                // The ID is padded to three digits and the staff-service value to two, so ID 7
                // prints as 007.
                stringBuilder.AppendFormat("{0:000},{1},{2},{3},{4},{5},{6},{7:00},{8}",
                    order.ID, customerName, orderListName, takenName, lastOrderedRecipeName, orderDishName, serveDishName, order.evaluatedStaffService,
                    evaluationStr);
                GUILayout.Label(stringBuilder.ToString(), guiStyle);
            }
            GUILayout.EndScrollView();
            GUI.DragWindow();
        }
    }
}
