/*
 * Runs the player's cafe work as a single state machine: taking an order from a waiting customer,
 * serving a cooked dish, and clearing an eaten dish. Each task follows the same call order. An
 * IsEnableStart check comes first, then a start call that moves an Order from a shared OrderList
 * into this object's OrderContractor, then an IsEnableEnd check, and last an End call that returns
 * status to None. status and trackingSubject record the current task and its customer, and
 * NpcStateSubjects register themselves so serving can find an order's customer. TutorialData ties
 * these steps to main-quest tasks so finishing one can trigger a scene change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN {

    public class PlayableCafeWorks : SingletonMonoBehaviour<PlayableCafeWorks>
    {
        /// <summary>
        /// Holds the quest tasks that bound the tutorial, and checks them against the main quest's
        /// current progress and task.
        /// </summary>
        [System.Serializable] public class TutorialData
        {
            public QuestTask startTask;
            public QuestTask endTask;
            public QuestTask eatingTask;

            private static bool IsTriggerType(QuestTask.TriggrType triggerType)
            {
                // Returns false when the quest repository singleton is absent, so tutorial-only
                // branches are skipped.
                QuestConditionRepository questRepository = SingletonMonoBehaviour<QuestConditionRepository>.Instance;
                if (questRepository == null) { return false; }
                QuestTask currentQuestTask = questRepository.MainQuestCurrentTask;
                return (currentQuestTask.triggerType == triggerType);
            }

            public bool IsInTutorial() {
                QuestConditionRepository questRepository = SingletonMonoBehaviour<QuestConditionRepository>.Instance;
                if (questRepository == null) { return false; }
                int questProgress = questRepository.QuestMainProgress;
                // Progress counts as tutorial from startTask.progress inclusive up to
                // endTask.progress exclusive; for example, with 3 and 7, progress 3 to 6
                // qualifies.
                return (startTask.progress <= questProgress && questProgress < endTask.progress);
            }

            public void Start() {
            }

            public void End() {
            }

            public bool IsInOrdering() { return IsTriggerType(QuestTask.TriggrType.OrderingEnd); }
            public void OrderingEnd() {
                // Asks the quest executer for the next scene list and changes scene only when it
                // returns one; ServingEnd and CleaningEnd follow the same pattern.
                SceneList sceneList = SingletonMonoBehaviour<QuestExecuter>.Instance.OnOrderingEnd();
                if (sceneList != null) {
                    SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(sceneList);
                }
            }

            public bool IsInServing() { return IsTriggerType(QuestTask.TriggrType.ServingEnd); }
            public void ServingEnd() {
                SceneList sceneList = SingletonMonoBehaviour<QuestExecuter>.Instance.OnServingEnd();
                if (sceneList != null) {
                    SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(sceneList);
                }
            }

            public bool IsInCleaning() { return IsTriggerType(QuestTask.TriggrType.CleaningEnd); }
            public bool IsInEating(QuestTask currentTask) { return (currentTask == eatingTask); }
            public void CleaningEnd() {
                SceneList sceneList = SingletonMonoBehaviour<QuestExecuter>.Instance.OnCleaningEnd();
                if (sceneList != null) {
                    SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(sceneList);
                }
                End();
            }
        }

        public enum CustomerInOrderResult
        {
            Wait,
            WaitServe,
            NotAteLeft,
            Error,
        }

        /// <summary>
        /// None means idle. Every start check requires it, so the player handles one task at a
        /// time.
        /// </summary>
        public enum State
        {
            None,
            Ordering,
            Serving,
            ServingFailed,
            Cleaning,
        }

        [Header("CustomerState")]
        [SerializeField] private NpcState stateWaitSit = null;
        [SerializeField] private NpcState stateWaitOrder = null;
        [SerializeField] private NpcState stateInOrder = null;
        [SerializeField] private NpcState stateWaitDish = null;
        [SerializeField] private NpcState stateServedDish = null;
        [SerializeField] private NpcState stateWaitEating = null;
        [SerializeField] private NpcState stateReturnToEntrance = null;

        [Header("DishState")]
        [SerializeField] private NpcState stateDishAte = null;

        [Header("OrderList")]
        [SerializeField] private OrderList waitOrderList = null;
        [SerializeField] private OrderList waitCookingList = null;
        [SerializeField] private OrderList waitServingList = null;
        [SerializeField] private OrderList waitCleanUpList = null;

        [Header("StateUI")]
        [SerializeField] private GameObject stateUIPrefab = null;

        [Header("Other")]
        [SerializeField] private NpcPool dishPool = null;
        [SerializeField] private GameObject dishPlateObj = null;
        [SerializeField] private TutorialData tutorial = null;
        [SerializeField] private GameObject spawnDishEffectPrefab = null;
        [SerializeField] private EmotionEffect receiveOrderEmotion = null;

        private State status = State.None;
        private List<NpcStateSubject> npcStateSubjects = new List<NpcStateSubject>();
        /// <summary>
        /// The customer the current task concerns. It is null while idle, and also while serving an
        /// order whose customer has already left.
        /// </summary>
        private NpcStateSubject trackingSubject = null;
        /// <summary>
        /// The player's own order holder, fetched from the same GameObject in Awake; most methods
        /// use it without a null check.
        /// </summary>
        private OrderContractor orderContractor = null;
        private GameObject stateUIObj = null;


        public bool IsWorking { get { return (status != State.None); } }
        public NpcState StateWaitSit { get { return stateWaitSit; } }
        public NpcState StateWaitOrder { get { return stateWaitOrder; } }
        public NpcState StateInOrder { get { return stateInOrder; } }
        public NpcState StateWaitDish { get { return stateWaitDish; } }
        public NpcState StateServedDish { get { return stateServedDish; } }
        public NpcState StateWaitEating { get { return stateWaitEating; } }
        public NpcState StateReturnToEntrance { get { return stateReturnToEntrance; } }
        public NpcState StateDishAte { get { return stateDishAte; } }
        public OrderList WaitOrderList { get { return waitOrderList; } }
        public OrderList WaitCookingList { get { return waitCookingList; } }
        public OrderList WaitServingList { get { return waitServingList; } }
        public OrderList WaitCleanUpList { get { return waitCleanUpList; } }
        public EmotionEffect ReceiveOrderEmotion { get { return receiveOrderEmotion; } }
        public State Status { get { return status; } set { status = value; } }
        public TutorialData Tutorial { get { return tutorial; } }
        public GameObject StateUIPrefab { get { return stateUIPrefab; } }

        public void ClearOrder() {
            orderContractor.ClearOrder();
        }

        protected override void Awake()
        {
            base.Awake();
            orderContractor = GetComponent<OrderContractor>();
        }

        private void Update()
        {
            // While serving, a customer who leaves without eating switches the task to
            // ServingFailed, which only EndServingFailed clears.
            if (status == State.Serving)
            {
                Order order = orderContractor.FindOrder();
                if (order != null && order.IsOrderCustomerNotAteLeft)
                {
                    status = State.ServingFailed;
                    trackingSubject = null;
                }
            }
            
            if (Tutorial.IsInTutorial()) {
                Tutorial.Start();
            }
        }

        public void RegistSubject(NpcStateSubject subject)
        {
            // StartServing searches the registered subjects to match an order's customer to an
            // NPC.
            npcStateSubjects.Add(subject);
        }

        public void UnregistSubject(NpcStateSubject subject)
        {
            npcStateSubjects.Remove(subject);
        }

        /// <summary>
        /// Allows ordering only when idle, and only for a customer waiting to order whose order
        /// still sits in a non-empty waitOrderList.
        /// </summary>
        public bool IsEnableStartOrdering(NpcStateSubject subject)
        {
            if (status != State.None)
            {
                return false;
            }

            if (subject == null)
            {
                return false;
            }

            // 客が注文待ち状態でなければならない
            if (subject.State != stateWaitOrder)
            {
                return false;
            }

            Order order = subject.OrderContractor.FindOrder();
            if (order == null)
            {
                return false;
            }

            // 開始時のリストが空だったら注文しない
            if (waitOrderList.Empty)
            {
                return false;
            }

            return (order.orderList == waitOrderList);
        }

        /// <summary>
        /// The parameter hides the field, so this only moves the order into the player's contractor
        /// and sets the customer to stateInOrder; status stays unchanged until StartOrdering.
        /// </summary>
        public bool TryOrdering(NpcStateSubject trackingSubject)
        {
            if (trackingSubject == null)
            {
                return false;
            }

            Order order = trackingSubject.OrderContractor.FindOrder();
            if (order == null)
            {
                return false;
            }
            else if (order.IsOrderCustomerNotAteLeft)
            {
                return false;
            }

            if (orderContractor.TryTakeOrder(waitOrderList, order))
            {
                trackingSubject.Npc.SetForceOverWriteState(stateInOrder);
                return true;
            }
            else
            {
                Debug.LogError("TryOrdering: TryTakeOrder is failure.");
                return false;
            }
        }

        public bool StartOrdering(NpcStateSubject trackingSubject)
        {
            Order order = trackingSubject.OrderContractor.FindOrder();
            if (order == null)
            {
                return false;
            }

            // The order's isLastTakenPlayer flag must be set, and a customer who left without
            // eating also blocks the start.
            if (!order.isLastTakenPlayer)
            {
                return false;
            }
            else if (order.IsOrderCustomerNotAteLeft)
            {
                return false;
            }

            SetStatus(State.Ordering, trackingSubject);
            return true;
        }

        /// <summary>
        /// A customer still waiting to order, or already ordering, gives Wait before any order
        /// lookup. A departed customer gives NotAteLeft, one in stateWaitDish gives WaitServe, and
        /// anything else, including a missing order, gives Error.
        /// </summary>
        public CustomerInOrderResult GetCustomerInOrderResult(NpcStateSubject trackingSubject)
        {
            if (trackingSubject.Npc.state == this.StateWaitOrder)
            {
                return CustomerInOrderResult.Wait;
            }
            else if (trackingSubject.Npc.state == this.StateInOrder)
            {
                return CustomerInOrderResult.Wait;
            }

            Order order = trackingSubject.OrderContractor.FindOrder();
            if (order == null)
            {
                return CustomerInOrderResult.Error;
            }
            else if (order.IsOrderCustomerNotAteLeft)
            {
                return CustomerInOrderResult.NotAteLeft;
            }
            else if (trackingSubject.Npc.state == this.StateWaitDish)
            {
                return CustomerInOrderResult.WaitServe;
            }

            return CustomerInOrderResult.Error;
        }

        public bool IsEnableEndOrdering()
        {
            return (status == State.Ordering);
        }

        public void ChancelTakeOrder()
        {
            orderContractor.ClearOrder();
        }

        public void EndOrdering()
        {
            // Copying must come before ClearOrder, which empties the player's contractor.
            orderContractor.CopyToList(waitCookingList);
            orderContractor.ClearOrder();
            SetStatus(State.None, null);
            // The tutorial advances only when the current main-quest task is triggered by the end
            // of ordering.
            if (Tutorial.IsInOrdering()) {
                Tutorial.OrderingEnd();
            }
            SingletonMonoBehaviour<CafeWorksStatus>.Instance.PlayerOrderCount += 1;
        }

        /// <summary>
        /// Serving can start whenever the player is idle and at least one order waits in
        /// waitServingList.
        /// </summary>
        public bool IsEnableStartServing()
        {
            if (status != State.None)
            {
                return false;
            }

            return (!waitServingList.Empty);
        }

        public bool StartServing()
        {
            if (orderContractor.TryTakeOrder(waitServingList, true, 0))
            {
                Order order = orderContractor.FindOrder();
                // If the customer already left, serving still starts with no tracked subject, and
                // the next Update turns it into ServingFailed.
                if (order.IsOrderCustomerNotAteLeft)
                {
                    SetStatus(State.Serving, null);
                    return true;
                }
                else
                {
                    // Otherwise the customer's NPC is found by matching character among the
                    // registered subjects, skipping null, NPC-less or despawned ones.
                    for (int i = 0; i < npcStateSubjects.Count; ++i)
                    {
                        NpcStateSubject subject = npcStateSubjects[i];
                        if (subject == null)
                        {
                            continue;
                        }

                        if (subject.Npc == null)
                        {
                            continue;
                        }

                        if (subject.Npc.IsDespawned)
                        {
                            continue;
                        }

                        if (subject.Npc.character == order.customer)
                        {
                            SetStatus(State.Serving, subject);
                            return true;
                        }
                    }
                    // With no live NPC for the customer, the taken order is released with false
                    // (the flag EndCleaning passes as destroy), and status stays None.
                    orderContractor.ReleaseOrder(false);
                    Debug.LogWarning("StartServing: customer is not found.");
                    return false;
                }
            }
            Debug.LogWarning("StartServing: TryTakeOrder is failure.");
            return false;
        }

        /// <summary>
        /// Ending is allowed only for the subject tracked since StartServing, and only while it
        /// waits for its dish.
        /// </summary>
        public bool IsEnableEndServing(NpcStateSubject subject)
        {
            if (status != State.Serving)
            {
                return false;
            }

            if (subject == null)
            {
                return false;
            }

            if (subject.State != this.stateWaitDish)
            {
                return false;
            }

            return (trackingSubject == subject);
        }

        public void EndServing()
        {
            if (trackingSubject == null)
            {
                return;
            }

            // During the tutorial serving task, the customer goes straight to stateWaitEating
            // instead of stateServedDish.
            if (this.Tutorial.IsInServing())
            {
                trackingSubject.Npc.SetForceOverWriteState(this.stateWaitEating);
            }
            else
            {
                trackingSubject.Npc.SetForceOverWriteState(this.stateServedDish);
            }
            
            // The order is read before ClearOrder, because SpawnDishModel needs its seat and
            // recipe.
            Order order = orderContractor.FindOrder();
            
            GameObject dishObj = SpawnDishModel(order);

            orderContractor.ClearOrder();
            SetStatus(State.None, null);
            SingletonMonoBehaviour<CafeWorksStatus>.Instance.PlayerServeCount += 1;
        }


        //------------------------------


        public bool IsEnableEndServingFailed()
        {
            return (status == State.ServingFailed);
        }

        public void EndServingFailed()
        {
            // The failed order is released with destroy set to true.
            orderContractor.ReleaseOrder(true);
            SetStatus(State.None, null);
        }

        /// <summary>
        /// Works like IsEnableStartOrdering, but the subject must be in stateDishAte and its order
        /// must still be in a non-empty waitCleanUpList.
        /// </summary>
        public bool IsEnableStartCleaning(NpcStateSubject subject)
        {
            if (status != State.None)
            {
                return false;
            }

            if (subject == null)
            {
                return false;
            }

            if (subject.State != this.stateDishAte)
            {
                return false;
            }

            Order order = subject.OrderContractor.FindOrder();
            if (order == null)
            {
                return false;
            }

            // 開始時のリストが空だったら注文しない
            if (waitCleanUpList.Empty)
            {
                return false;
            }

            return (order.orderList == waitCleanUpList);
        }

        public bool StartCleaning(NpcStateSubject trackingSubject)
        {
            if(trackingSubject==null)
            {
                return false;
            }
            
            Order order = trackingSubject.OrderContractor.FindOrder();
            if (orderContractor.TryTakeOrder(waitCleanUpList, order))
            {
                SetStatus(State.Cleaning, trackingSubject);
                // Once the order is taken, its dish model goes back into dishPool right away, then
                // the seat is freed if it is still occupied.
                order.DespawnDishModel(dishPool);

                // チュートリアル用ハック。お皿下げた時点でシートの占有を解除する。
                NpcNavigationPoint seatPoint = order.GetSeatNavigationPoint();
                if (seatPoint)
                {
                    OccupiablePointCondition seatCondition = SingletonMonoBehaviour<OccupiablePointConditionRepository>.Instance.Find(seatPoint);
                    if (seatCondition.Occupied)
                    {
                        OccupyService.Unoccupy(seatCondition.occupier);
                    }
                }

                return true;
            }
            else
            {
                Debug.LogWarning("StartCleaning: TryTakeOrder is failure.");
                return false;
            }
        }

        public bool IsEnableEndCleaning()
        {
            return (status == State.Cleaning);
        }

        public void EndCleaning()
        {
            bool destroy = !Tutorial.IsInCleaning(); // チュートリアルでは殺さない
            orderContractor.ReleaseOrder(destroy);
            SetStatus(State.None, null);
            SingletonMonoBehaviour<CafeWorksStatus>.Instance.PlayerCleanCount += 1;
        }

        /// <summary>
        /// The UI object is instantiated once, parented to the first target, and reused after that;
        /// each call only re-aims it and replays Success, which fades in and out.
        /// </summary>
        public void CreateStateUI(Transform target)
        {
            if (stateUIObj == null)
            {
                stateUIObj = Instantiate(stateUIPrefab, target.position, Quaternion.identity, target);
            }

            CafeStateUI stateUI = stateUIObj.GetComponent<CafeStateUI>();
            stateUI.SetFollowTarget(target);
            stateUI.SetState(CafeStateUI.State.Success);
        }

        /// <summary>
        /// status and trackingSubject always change together here, so a None status comes with a
        /// null subject.
        /// </summary>
        private void SetStatus(State status, NpcStateSubject subject)
        {
            this.status = status;
            this.trackingSubject = subject;
        }

        public bool HasOrder { get { return orderContractor.HasOrder; } }
        public int GetOrderID() { return orderContractor.GetOrderID(); }
        /// <summary>
        /// The dish is placed at the dishPoint of the order's seat. Missing prefabs only log a
        /// warning, and order.SpawnDishModel is still called.
        /// </summary>
        public GameObject SpawnDishModel(Order order, NpcState npcState = null)
        {
            NpcNavigationPoint seatPoint = order.GetSeat().dishPoint;
            Recipe recipe = order.serveDish.Recipe;
            GameObject platePrefab = recipe.plate.platePrefab;
            GameObject dishPrefab = recipe.dishPrefab;
            if(platePrefab==null || dishPrefab==null)
            {
                Debug.LogWarning("Recipe: " + recipe.importName + " Dish or Plate Prefab is null.");
            }
            GameObject dishObj = order.SpawnDishModel(dishPool, seatPoint, dishPlateObj, dishPrefab, platePrefab, true, npcState);
            return dishObj;
        }

    }
}
