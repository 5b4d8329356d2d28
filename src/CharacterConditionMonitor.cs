/*
 * Debug-build IMGUI window for inspecting and changing character state during play. Start
 * registers WindowCallback with IMGUIWindowOwner. Each draw picks a CharacterCondition by index
 * and offers controls to spawn that character, edit its satisfaction, pin customers to one seat,
 * start or stop its NavMeshAgent, and change the evaluation of its current or latest order. The
 * seat pin and evaluation index live in static fields, shared by every instance and exposed
 * through FixedCustomerSeatPoint and FixedEvaluation.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN
{
    public class CharacterConditionMonitor : MonoBehaviour
    {
        private int characterIndex = 0;

        public NpcPool customerPool;
        public NpcNavigationPoint spawnPoint;
        public string behaviorTreeName;
        public NpcState state;
        public NpcNavigationGroup customerSeatGroup;
        public int fixedCustomerSeatIndex = 0;

        public static bool EnableDebugFixedCustomerSeat = false;
        public static NpcNavigationPoint FixedCustomerSeatPoint = null;

        public static bool EnableDebugFixedEvaluatedPoint = false;
        /// <summary>
        /// Index into the OrderEvaluator list; FixedEvaluation returns the entry at this index.
        /// </summary>
        private static int orderEvaluationListIndex = 0;

        public static Evaluation FixedEvaluation
        {
            get
            {
                return OrderEvaluator.Instance.GetEvaluationList().list[orderEvaluationListIndex];
            }
        }

        [SerializeField]
        void Start()
        {
            // Non-debug builds never register the window, so none of these controls exist there.
            if (!Debug.isDebugBuild)
            {
                return;
            }

            var window = IMGUIWindowOwner.Instance;
            if (window)
            {
                var screenSize = window.GuiScreenSize;
                var windowSize = new Vector2(300, 208);
                // Places the window in the bottom-right corner of the GUI screen, raised by 368
                // units.
                var windowRect = new Rect(screenSize.x - windowSize.x, screenSize.y - windowSize.y - 368, windowSize.x, windowSize.y);
                var title = "Character";
                var entry = new IMGUIWindowOwner.Entry(windowRect, title, WindowCallback);
                window.AddEntry(entry);
            }
        }

        private void Update()
        {
            if (!Debug.isDebugBuild)
            {
                return;
            }        
        }

        void WindowCallback(int windowID)
        {
            var characterConditions = CharacterConditionRepository.Instance.GetList();

            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("{0}/{1}", characterIndex, characterConditions.Count - 1));
            if (GUILayout.Button("<"))
            {
                characterIndex--;
            }
            if (GUILayout.Button(">"))
            {
                characterIndex++;
            }
            // Clamped after the buttons so that stepping past either end stays on the first or
            // last character.
            characterIndex = Mathf.Clamp(characterIndex, 0, characterConditions.Count - 1);

            var condition = characterConditions[characterIndex];
            var charaObject = condition.Character.GetGameObject();
            // Spawn is enabled only when the character has no current actor object and its
            // customer type is spawnable.
            GUI.enabled = charaObject == null && condition.Character.customerType.spawnable;
            if (GUILayout.Button("Spawn"))
            {
                CustomerSpawner.Instance.SpawnCustomer(customerPool, condition.Character, spawnPoint, behaviorTreeName, state);
            }
            GUI.enabled = true;

            GUILayout.EndHorizontal();

            GUILayout.Label(string.Format("{0} ", condition.Character.importName));

            GUILayout.BeginHorizontal();

            GUILayout.Label("満足度");
            // The field shows the float satisfaction, but only whole-number text parses. Input
            // like 1.5 is therefore not applied.
            string text = GUILayout.TextField(condition.Satisfaction.ToString());
            int iValue;
            if (int.TryParse(text, out iValue))
            {
                if (condition != null)
                {
                    condition.Satisfaction = iValue;
                }
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            EnableDebugFixedCustomerSeat = GUILayout.Toggle(EnableDebugFixedCustomerSeat, "席固定");

            GUI.enabled = EnableDebugFixedCustomerSeat;
            GUILayout.Label(string.Format("{0}/{1}", fixedCustomerSeatIndex, customerSeatGroup.GetList().Count - 1));
            if (GUILayout.Button("<"))
            {
                fixedCustomerSeatIndex--;
            }
            if (GUILayout.Button(">"))
            {
                fixedCustomerSeatIndex++;
            }

            fixedCustomerSeatIndex = Mathf.Clamp(fixedCustomerSeatIndex, 0, customerSeatGroup.GetList().Count - 1);
            // Updated on every draw, even while the toggle is off. The toggle state is held
            // separately in EnableDebugFixedCustomerSeat.
            FixedCustomerSeatPoint = customerSeatGroup.GetList()[fixedCustomerSeatIndex];
            GUI.enabled = true;

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            NavMeshAgent agent = null;
            if (charaObject != null)
            {
                agent = charaObject.GetComponent<NavMeshAgent>();
            }

            GUI.enabled = charaObject != null;

            // Stop (1) is the default, and Move (0) is shown when an agent exists with a nonzero
            // speed. Picking the other option sets the speed to 1.5 or 0.
            int moveStopSelection = 1;
            string[] moveStopStrings = { "移動", "停止" };
            if (agent != null && agent.speed != 0)
            {
                moveStopSelection = 0;
            }

            int newMoveStopSelection = GUILayout.SelectionGrid(moveStopSelection, moveStopStrings, 2);
            if (moveStopSelection != newMoveStopSelection)
            {
                if (newMoveStopSelection == 0)
                {
                    agent.speed = 1.5f;
                }
                else
                {
                    agent.speed = 0;
                }
            }

            GUI.enabled = true;

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            // The index is resynced from the character's evaluation on every draw, so the buttons
            // step one from the stored value. With no evaluation, the controls are disabled and
            // the label shows 未評価.
            var evaLocal = GetOrderEvaluation(condition);
            if (evaLocal != null)
            {
                orderEvaluationListIndex = GetOrderEvalutionListIndex(evaLocal);
                GUI.enabled = true;
            }
            else
            {
                orderEvaluationListIndex = 0;
                GUI.enabled = false;
            }

            var evaluationList = OrderEvaluator.Instance.GetEvaluationList().list;

            var oldEvaluationIndex = orderEvaluationListIndex;

            GUILayout.Label(string.Format("{0}/{1}", orderEvaluationListIndex, evaluationList.Count - 1));
            if (GUILayout.Button("<"))
            {
                orderEvaluationListIndex--;
            }
            if (GUILayout.Button(">"))
            {
                orderEvaluationListIndex++;
            }

            orderEvaluationListIndex = Mathf.Clamp(orderEvaluationListIndex, 0, evaluationList.Count - 1);

            GUILayout.Label(evaLocal != null ? evaluationList[orderEvaluationListIndex].importName : "未評価");

            // A write happens only when the buttons changed the index. It applies the entry at the
            // new index to the live order or the history record.
            if (oldEvaluationIndex != orderEvaluationListIndex)
            {
                SetOrderEvaluation(condition, FixedEvaluation);
            }

            GUI.enabled = true;

            GUILayout.EndHorizontal();

            GUI.DragWindow();
        }

        /// <summary>
        /// Position of the evaluation in OrderEvaluator's list, or -1 when it is absent, as
        /// List.IndexOf returns.
        /// </summary>
        public int GetOrderEvalutionListIndex(Evaluation evaluation)
        {
            var evaluationList = OrderEvaluator.Instance.GetEvaluationList().list;
            return evaluationList.IndexOf(evaluation);
        }

        /// <summary>
        /// Prefers the live order on the spawned character's OrderContractor. It falls back to that
        /// character's last order recorded for the current game day, and returns null when neither
        /// exists.
        /// </summary>
        private Evaluation GetOrderEvaluation(CharacterCondition condition)
        {
            var gameObject = condition.Character.GetGameObject();


            if (gameObject != null)
            {
                var orderContractor = gameObject.GetComponent<OrderContractor>();
                var order = orderContractor.FindOrder();
                if (order != null)
                {
                    return order.evaluation;
                }
            }

            var history = OrderHistory.Instance.FindLastOrder(condition.Character, GameTimer.Instance.GameTime.Days);
            if (history != null)
            {
                return history.evaluation;
            }

            return null;
        }

        /// <summary>
        /// Uses the same lookup order as GetOrderEvaluation and writes to whichever record it finds
        /// first.
        /// </summary>
        private void SetOrderEvaluation(CharacterCondition condition, Evaluation evaluation)
        {
            var gameObject = condition.Character.GetGameObject();
            if (gameObject != null)
            {
                var orderContractor = gameObject.GetComponent<OrderContractor>();
                var order = orderContractor.FindOrder();
                if (order != null)
                {
                    order.evaluation = evaluation;
                    return;
                }
            }

            var history = OrderHistory.Instance.FindLastOrder(condition.Character, GameTimer.Instance.GameTime.Days);
            if (history != null)
            {
                history.evaluation = evaluation;
            }
        }
    }
}
