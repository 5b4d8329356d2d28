/*
 * Drives a non-player character on top of a behavior tree. The tree calls the public Start*
 * methods, and each of them records a wait or move goal and the state to switch to, then disables
 * the tree. Each frame, Update checks those waits and steps a small movement state machine. When
 * anything completes, it promotes nextState to state, clears the wait parameters and re-enables
 * the tree, first swapping to another tree if the tree name has changed. Scene and conversation
 * events, a seat on the current navigation point, and look-at IK coroutines drive the model's
 * visibility, animation and pose. OnSpawn, OnDespawn and ResetGameTime let a pool reuse the same
 * object.
 */
using BehaviorDesigner.Runtime;
using RootMotion.FinalIK;
using UnityChan;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;

namespace BRIMELIN
{
    /// <summary>
    /// Expects a NavMeshAgent and at least one BehaviorTree on the same GameObject, because
    /// ResetComponent caches them and ResetStart reads the fallback tree's BehaviorName without a
    /// null check.
    /// </summary>
    public class Npc : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// startState, startBehaviorTreeName and startPoint are what ResetGameTime passes back into
        /// OnSpawn for an NPC without a pool; OnSpawn also overwrites startPoint.
        /// </summary>
        public NpcState startState;
        public string startBehaviorTreeName;
        public NpcNavigationPoint startPoint;
        /// <summary>
        /// Replaced by nextState only in the restart block at the end of Update, or directly by
        /// SetState and OnSpawn.
        /// </summary>
        public NpcState state;
        /// <summary>
        /// Pending state that the next tree restart makes current; for notify waits it holds the
        /// timeout state instead.
        /// </summary>
        public NpcState nextState;
        /// <summary>
        /// Set both by SetState and by every tree restart, even when the state does not change.
        /// </summary>
        public NpcState prevState;
        /// <summary>
        /// Compared with the running tree's BehaviorName on each restart; a mismatch makes Update
        /// look up the tree by this name.
        /// </summary>
        public string currentBehaviorTreeName;
        /// <summary>
        /// The navigation point the NPC stands on or last reached; ExistPlayingScene, seating and
        /// route planning are all derived from it.
        /// </summary>
        public NpcNavigationPoint currentPoint;
        /// <summary>
        /// Source of the model prefab through GetCurrentHolder and of the body type used for chair
        /// offsets; OnDespawn clears it.
        /// </summary>
        [FormerlySerializedAs("conversationCharacter"), ImportableObjectReference]
        public Character character;
        /// <summary>
        /// Per-NPC overrides that win over the state's names; ResetStateParam empties both on every
        /// tree restart, so they last for one state only.
        /// </summary>
        public string idleAnimationName;
        public string moveAnimationName;
        /// <summary>
        /// When true, OnDespawn destroys the instantiated model instead of keeping it for the next
        /// spawn.
        /// </summary>
        public bool destoryModelObject;
        public NpcNavigationSchedule navigationSchedule;

        /// <summary>
        /// Model instance parented under this transform, or whatever MobSpawner.Spawn returns when
        /// the prefab carries a spawner.
        /// </summary>
        private UnityEngine.GameObject modelObject;
        private UnityEngine.AI.NavMeshAgent navMeshAgent;
        /// <summary>
        /// Every BehaviorTree on this GameObject, set so that none starts by itself; only the
        /// methods in this class enable them.
        /// </summary>
        private BehaviorTree[] behaviorTrees;
        private BehaviorTree currentBehaviorTree;
        /// <summary>
        /// Set by any finished wait or move during Update and consumed at the end of that same
        /// Update.
        /// </summary>
        private bool restartBehaviorTree;
        /// <summary>
        /// Real-time wait in seconds; a waitTime of zero means no real-time wait is active.
        /// </summary>
        private float elapsedTime;
        private float waitTime;
        /// <summary>
        /// A game-time wait is active while its Ticks are above zero; it ends once the clock
        /// reaches waitGameTimeStart plus waitGameTime.
        /// </summary>
        private GameTime waitGameTime;
        private GameTime waitGameTimeStart;
        /// <summary>
        /// Final destination of the current move; while it is non-null, Update runs the movement
        /// switch.
        /// </summary>
        private NpcNavigationPoint moveTarget;
        /// <summary>
        /// Intermediate goal: the target itself when in the same area, otherwise an area entrance
        /// or appearance point on the way.
        /// </summary>
        private NpcNavigationPoint moveTargetRelay;
        private NpcNavigationRoute moveRoute;
        /// <summary>
        /// Index into the corner list that manual movement walks when the current point's scene has
        /// no loaded GameObject.
        /// </summary>
        private int relayCornerIndex;
        /// <summary>
        /// Index of moveTarget within moveRoute.points; ArrivedRelayPoint advances it.
        /// </summary>
        private int moveRoutePointNo;
        /// <summary>
        /// The notify object a notify wait accepts; ReceiveNotify compares by reference.
        /// </summary>
        private NpcNotify waitNotify;
        /// <summary>
        /// State used when the notify arrives, as opposed to nextState, which is used on timeout.
        /// </summary>
        private NpcState notifyNextState;
        private bool receivedNotify;
        private EventSceneAnimationChanger animationChanger;
        /// <summary>
        /// Pose saved just before sitting and restored by ResetSitState; standRotation holds Euler
        /// angles, not a quaternion.
        /// </summary>
        private UnityEngine.Vector3 standPosition = UnityEngine.Vector3.zero;
        private UnityEngine.Vector3 standRotation = UnityEngine.Vector3.zero;
        private bool sitting;
        private Occupier occupier;
        private OrderContractor orderContractor;
        /// <summary>
        /// Last requested animation name; RefleshActiveObjects replays it after the model becomes
        /// visible again.
        /// </summary>
        private string animationName = "@Idle01";
        private NpcState.AttachmentState[] animationAttachments;
        /// <summary>
        /// Set at the end of the first ResetStart so that OnSpawn knows whether it must rerun
        /// ResetStart itself.
        /// </summary>
        private bool started;
        private FieldActionAdapter fieldActionAdapter;
        private FieldActionGuide fieldActionGuide;
        private FieldAction fieldAction;
        /// <summary>
        /// Every child collider, switched on and off together by EnableObjects.
        /// </summary>
        private Collider[] cachedColliders;
        private UnityEngine.GameObject fieldActionObject;
        /// <summary>
        /// Non-null when the NPC belongs to a pool; ResetGameTime then despawns it instead of
        /// respawning it in place.
        /// </summary>
        private NpcPoolEntity pool;
        private bool despawned;
        /// <summary>
        /// False between OnDestroyedScenes and OnStartedScenes; while it is false, OnSpawn leaves
        /// activation to OnStartedScenes.
        /// </summary>
        private bool sceneStarted = true;
        /// <summary>
        /// Guard flags so that repeated ResetStart calls never subscribe the same handlers twice.
        /// </summary>
        private bool addSceneCallBack;
        private bool addConversationCallBack;
        /// <summary>
        /// Facing saved when a conversation starts, turned back to when it finishes.
        /// </summary>
        private UnityEngine.Quaternion conversationRotationBackup;
        /// <summary>
        /// While true, Update calls EnableBehavior on the current tree every frame; the Start*
        /// methods clear it through CurrentBehaviorTreeDisableBehavior.
        /// </summary>
        private bool currentBehaviorTreeEnabled;
        private NpcExistSpanEntity spanEntity;
        private NpcStateSubject stateSubject;
        /// <summary>
        /// Consumed by the next Update, where it takes precedence over every wait check for that
        /// frame.
        /// </summary>
        private NpcState forceOverWriteState;
        private ConversationActor conversationActor;
        private TimeSlot waitTimeSlot;
        /// <summary>
        /// True ends the slot wait when the clock is inside the slot; false ends it when the clock
        /// is outside.
        /// </summary>
        private bool waitTimeSlotWithin;
        /// <summary>
        /// Default condition for StartLookAt's coroutine; StopLookAt clears it to start the
        /// blend-out.
        /// </summary>
        private bool enableLookAt;
        /// <summary>
        /// One-shot request consumed by the next idle or move animation change, which then fades in
        /// through alpha.
        /// </summary>
        private bool isRequestFadeAlpha;
        /// <summary>
        /// Lets AutoLookAtIK drive the head; it is cleared when an explicit look-at begins and set
        /// again once StopLookAtIK finishes.
        /// </summary>
        private bool isEnableAutoLookAt;
        /// <summary>
        /// Handles kept so that OnEnable starts each coroutine only once and OnDisable can stop it.
        /// </summary>
        private System.Collections.IEnumerator autoLookAtIKRoutine;
        private System.Collections.IEnumerator navMeshePriorityChangeRoutine;
        /// <summary>
        /// While set, Update aborts the move and switches to this state once the contractor no
        /// longer holds a staff reservation.
        /// </summary>
        private NpcState lostReserveOrderState;
        /// <summary>
        /// Orders dropped through the OrderContractor when a notify wait times out; ReceiveNotify
        /// clears the list.
        /// </summary>
        private System.Collections.Generic.List<OrderList> timeOutCancelOrders;
        private StaffEntity staffEntity;
        /// <summary>
        /// While true, Update tries each frame to reserve an order through StaffEntity and, on
        /// success, switches to the returned state.
        /// </summary>
        private bool staffWaitOrder;
        private MoveState moveState;
        /// <summary>
        /// Predicate polled each frame by the turn and look-at coroutines; returning false ends the
        /// coroutine's current phase.
        /// </summary>
        public delegate bool ConditionMethod();

        /// <summary>
        /// Movement phases read by Update: MoveStart plans the next leg, the two MoveTo phases walk
        /// by NavMeshAgent or by corners, RotateToTarget aligns with the target point, and Finished
        /// hands control back to the tree.
        /// </summary>
        enum MoveState
        {
            Finished,
            MoveStart,
            MoveToTargetNavMesh,
            MoveToTarget,
            RotateToTarget,
        };

        public bool SceneStarted {
            get {
                return this.sceneStarted;
            }
        }

        /// <summary>
        /// The state is applied on the next Update, which also restarts the tree, so a caller can
        /// interrupt any wait or move.
        /// </summary>
        public void SetForceOverWriteState(NpcState state)
        {
            this.forceOverWriteState = state;
        }

        /// <summary>
        /// Switches state at once and notifies the state subject, without touching waits, movement
        /// or the tree.
        /// </summary>
        public void SetState(NpcState state)
        {
            this.prevState = this.state;
            this.state = state;
            if (this.stateSubject != null)
            {
                this.stateSubject.ChangeState(state);
            }
        }

        public NpcState GetState()
        {
            return this.state;
        }

        /// <summary>
        /// Returns the literal text "null" when no state is set, so it can be logged directly.
        /// </summary>
        public string GetStateName()
        {
            if (this.state == null)
            {
                return "null";
            }
            return this.state.name;
        }

        /// <summary>
        /// Linear search that returns the first tree whose BehaviorName matches; on no match it
        /// logs an error and returns null.
        /// </summary>
        private BehaviorTree FindBehaviorTree(string behaviorName)
        {
            BehaviorTree[] behaviorTrees = this.behaviorTrees;
            for (int i = 0; i < behaviorTrees.Length; i++)
            {
                BehaviorTree bt = behaviorTrees[i];
                if (bt.BehaviorName == behaviorName)
                {
                    return bt;
                }
            }
            UnityEngine.Debug.LogError("Behavior not find. name = " + behaviorName + " ObjectName = " + this.gameObject.name);
            return null;
        }

        public void SetIdleAnimationName(string animationName)
        {
            this.idleAnimationName = animationName;
        }

        private void ChangeIdleAnimation(bool force = false)
        {
            string name = !this.sitting ? "@Idle01" : "@Sit";
            NpcState.AttachmentState[] attachments = null;
            if (this.state != null)
            {
                if (!string.IsNullOrEmpty(this.state.idleAnimationName))
                {
                    name = this.state.idleAnimationName;
                }
                attachments = this.state.idleAttatchments;
            }
            if (!string.IsNullOrEmpty(this.idleAnimationName))
            {
                name = this.idleAnimationName;
            }
            // Forcing skips ChangeAnimation's check for a clip that is already playing, so
            // "@Sleep" is reapplied together with its closed eyes.
            if (name == "@Sleep")
            {
                force = true;
            }
            this.ChangeAnimation(name, force, false, true, true, this.isRequestFadeAlpha, attachments);
            // Cleared here so that only the first animation change after a sit or stand transition
            // fades.
            this.isRequestFadeAlpha = false;
        }

        public void SetMoveAnimationName(string animationName)
        {
            this.moveAnimationName = animationName;
        }

        public void ResetIdleAndMoveAnimationName()
        {
            this.idleAnimationName = string.Empty;
            this.moveAnimationName = string.Empty;
        }

        /// <summary>
        /// Reads the running tree directly, so it throws before ResetStart has assigned one.
        /// </summary>
        public string CurrentBehaviorName {
            get {
                return this.currentBehaviorTree.BehaviorName;
            }
        }

        private void ChangeMoveAnimation()
        {
            string name = "@Walk02";
            NpcState.AttachmentState[] attachments = null;
            if (this.state != null)
            {
                if (!string.IsNullOrEmpty(this.state.moveAnimationName))
                {
                    name = this.state.moveAnimationName;
                }
                attachments = this.state.moveAttatchments;
            }
            if (!string.IsNullOrEmpty(this.moveAnimationName))
            {
                name = this.moveAnimationName;
            }

            // Skips the restart when the current base clip name ends with the requested name at
            // its first occurrence. For example, "Npc@Walk02" with "@Walk02" gives index 3 and the
            // same suffix, so walking continues without a reset.
            if (this.animationChanger != null)
            {
                int index = this.animationChanger.CurrentBaseClipName.IndexOf(name);
                if (index >= 0)
                {
                    string currentMoveAnime = this.animationChanger.CurrentBaseClipName.Substring(index);
                    if (currentMoveAnime == name)
                    {
                        return;
                    }
                }
            }

            this.ChangeAnimation(name, true, false, true, true, this.isRequestFadeAlpha, attachments);
            this.isRequestFadeAlpha = false;
        }

        /// <summary>
        /// Real-time wait. A waitTime of zero or less never triggers the elapsed check in Update,
        /// so only a forced state or another condition ends it.
        /// </summary>
        public void StartWait(float waitTime, NpcState nextState)
        {
            this.waitTime = waitTime;
            this.elapsedTime = 0.0f;
            this.nextState = nextState;
            this.CurrentBehaviorTreeDisableBehavior();
            // Seating is settled before the idle animation is picked, because ChangeIdleAnimation
            // chooses "@Sit" from the sitting flag.
            this.RefreshSitState();
            this.ChangeIdleAnimation();
        }

        /// <summary>
        /// Game-time wait, measured from the clock value captured here against the GameTimer's
        /// ticks in Update.
        /// </summary>
        public void StartGameTimeWait(GameTime waitGameTime, NpcState nextState)
        {
            this.waitGameTimeStart = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
            this.waitGameTime = waitGameTime;
            this.elapsedTime = 0.0f;
            this.nextState = nextState;
            this.CurrentBehaviorTreeDisableBehavior();
            this.RefreshSitState();
            this.ChangeIdleAnimation();
        }

        /// <summary>
        /// Ends depending on whether the clock is inside the slot, checked every frame in Update.
        /// </summary>
        public void StartTimeSlotWait(TimeSlot timeSlot, bool within, NpcState nextState)
        {
            this.waitTimeSlot = timeSlot;
            this.waitTimeSlotWithin = within;
            this.elapsedTime = 0.0f;
            this.nextState = nextState;
            this.CurrentBehaviorTreeDisableBehavior();
            this.RefreshSitState();
            this.ChangeIdleAnimation();
        }

        /// <summary>
        /// Sets the game-time wait first, because StartTimeSlotWait does not touch those fields;
        /// whichever condition is met first restarts the tree.
        /// </summary>
        public void StartGameTimeAndTimeSlotWait(GameTime waitGameTime, TimeSlot timeSlot, bool within, NpcState nextState)
        {
            this.waitGameTimeStart = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
            this.waitGameTime = waitGameTime;
            this.StartTimeSlotWait(timeSlot, within, nextState);
        }

        /// <summary>
        /// Waits one play of the idle clip. ChangeIdleAnimation stores animationName even when it
        /// returns early, so the clip length is looked up for the name just chosen.
        /// </summary>
        public void StartWaitAnimation(NpcState nextState)
        {
            this.CurrentBehaviorTreeDisableBehavior();
            this.ChangeIdleAnimation();
            float len = 0.0f;
            string clipName;
            if (this.animationChanger != null && AnimationNameHelper.TryToClipName(out clipName, this.animationChanger, this.animationName))
            {
                len = this.animationChanger.GetBaseAnimationClipLength(clipName);
            }
            // A minimum of 0.001 s keeps waitTime positive, so an unknown clip still ends the wait
            // on the next frame instead of never.
            if (len <= 0.0f)
            {
                len = 0.001f;
            }
            this.waitTime = len;
            this.elapsedTime = 0.0f;
            this.nextState = nextState;
        }

        /// <summary>
        /// Game-time wait that Update also ends as soon as StaffEntity manages to reserve an order.
        /// </summary>
        public void StartWaitOrder(GameTime waitTime, NpcState nextState)
        {
            this.StartGameTimeWait(waitTime, nextState);
            this.staffWaitOrder = true;
        }

        /// <summary>
        /// Only records the tree name; the actual swap happens in Update's restart block, which the
        /// restart flag set here triggers even when nextState is null.
        /// </summary>
        public void ChangeBehaviorTree(string behaviorTreeName, NpcState nextState)
        {
            this.elapsedTime = 0.0f;
            this.SetForceOverWriteState(nextState);
            this.currentBehaviorTreeName = behaviorTreeName;
            this.CurrentBehaviorTreeDisableBehavior();
            if (this.currentBehaviorTree != null)
            {
                this.currentBehaviorTree.StartWhenEnabled = false;
            }
            this.restartBehaviorTree = true;
        }

        /// <summary>
        /// Same as StartMove, but Update aborts the move into lostReserveState if the staff
        /// reservation disappears on the way.
        /// </summary>
        public void StartMoveStaffReserveOrderPoint(NpcNavigationPoint target, NpcState nextState, NpcState lostReserveState)
        {
            this.lostReserveOrderState = lostReserveState;
            this.StartMove(target, nextState);
        }

        /// <summary>
        /// Stands up first, so the move starts from the restored standing pose with a fade. A null
        /// target falls back to currentPoint, which gives a move that ends where the NPC already
        /// is.
        /// </summary>
        public void StartMove(NpcNavigationPoint target, NpcState nextState)
        {
            if (this.sitting)
            {
                this.ResetSitState();
                if (this.animationChanger)
                {
                    this.animationChanger.ResetSpringManager();
                }
                this.isRequestFadeAlpha = true;
            }

            if (target == null)
            {
                UnityEngine.Debug.LogWarning("Start Move target is Null.");
                target = this.currentPoint;
            }

            this.moveTarget = target;
            this.nextState = nextState;
            this.CurrentBehaviorTreeDisableBehavior();
            this.moveState = MoveState.MoveStart;
        }

        /// <summary>
        /// Teleports to the point and records it as the standing pose without touching moveState or
        /// waits; a null target is ignored.
        /// </summary>
        public void Warp(NpcNavigationPoint target)
        {
            if (target == null)
            {
                return;
            }

            this.currentPoint = target;
            this.transform.position = this.currentPoint.position;
            this.transform.rotation = this.currentPoint.rotation;
            this.standPosition = this.currentPoint.position;
            this.standRotation = this.transform.rotation.eulerAngles;
            this.RefleshActiveObjects();
            this.ChangeIdleAnimation(true);
            if (this.animationChanger)
            {
                this.animationChanger.ResetSpringManager();
            }
        }

        /// <summary>
        /// Visits the route's points in order, starting from index 0, so the route must contain at
        /// least one point; ArrivedRelayPoint moves on to the next one.
        /// </summary>
        public void StartMoveRoute(NpcNavigationRoute target, NpcState nextState)
        {
            if (this.sitting)
            {
                this.ResetSitState();
                if (this.animationChanger)
                {
                    this.animationChanger.ResetSpringManager();
                }
                this.isRequestFadeAlpha = true;
            }
            
            this.moveRoute = target;
            this.moveRoutePointNo = 0;
            this.moveTarget = this.moveRoute.points[this.moveRoutePointNo];
            this.nextState = nextState;
            this.CurrentBehaviorTreeDisableBehavior();
            this.moveState = MoveState.MoveStart;
        }

        /// <summary>
        /// Stops movement without restarting the tree; callers choose the next state themselves.
        /// </summary>
        public void MoveStop()
        {
            this.moveTarget = null;
            this.moveState = MoveState.Finished;
            if (this.navMeshAgent.enabled)
            {
                this.navMeshAgent.enabled = false;
            }
        }

        /// <summary>
        /// nextState is the timeout state and notifyNextState the success state. A timeout of 0
        /// ticks disables the timeout check, so the wait ends only through a notify or a forced
        /// state.
        /// </summary>
        public void StartWaitNotify(NpcNotify waitNotify, NpcState nextState, GameTime timeOutTime, NpcState timeOutState, System.Collections.Generic.List<OrderList> timeOutCancelOrders = null)
        {
            this.waitNotify = waitNotify;
            this.notifyNextState = nextState;
            this.waitGameTimeStart = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
            this.waitGameTime = timeOutTime;
            this.nextState = timeOutState;
            this.receivedNotify = false;
            this.timeOutCancelOrders = timeOutCancelOrders;
            this.CurrentBehaviorTreeDisableBehavior();
            this.RefreshSitState();
            this.ChangeIdleAnimation();
        }

        /// <summary>
        /// Accepts only the same notify object that is being waited for. It zeroes both timers so
        /// that the timeout branch cannot fire, and leaves the state switch to Update.
        /// </summary>
        public bool ReceiveNotify(NpcNotify notify)
        {
            if (notify == null)
            {
                return false;
            }
            if (notify != this.waitNotify)
            {
                return false;
            }
            this.receivedNotify = true;
            this.timeOutCancelOrders = null;
            this.waitGameTime.SetTicks(0);
            this.waitTime = 0.0f;
            return true;
        }

        /// <summary>
        /// Caches components from this object and its children; called again from Awake only.
        /// Turning off StartWhenEnabled keeps every tree idle until this class enables it.
        /// </summary>
        public void ResetComponent()
        {
            this.navMeshAgent = this.GetComponent<NavMeshAgent>();
            this.behaviorTrees = this.GetComponents<BehaviorTree>();
            this.occupier = this.GetComponent<Occupier>();
            this.orderContractor = this.GetComponent<OrderContractor>();
            this.conversationActor = this.GetComponent<ConversationActor>();

            this.fieldActionAdapter = this.GetComponentInChildren<FieldActionAdapter>();
            this.fieldActionGuide = this.GetComponentInChildren<FieldActionGuide>();
            this.fieldAction = this.GetComponentInChildren<FieldAction>();
            this.cachedColliders = this.GetComponentsInChildren<Collider>();
            if (this.fieldAction != null)
            {
                this.fieldActionObject = this.fieldAction.gameObject;
            }

            foreach (BehaviorTree bt in this.behaviorTrees)
            {
                bt.StartWhenEnabled = false;
            }
            this.stateSubject = this.GetComponent<NpcStateSubject>();
            this.staffEntity = this.GetComponent<StaffEntity>();
        }

        /// <summary>
        /// Logs an error when the agent is already enabled on wake; the movement code enables the
        /// agent itself only when a NavMesh leg starts.
        /// </summary>
        void Awake()
        {
            this.ResetComponent();
            if (this.navMeshAgent != null && this.navMeshAgent.enabled)
            {
                UnityEngine.Debug.LogError("NpcのNavMeshAgentが起動時に有効になっています。NpcName = " + this.gameObject.name);
            }
        }

        // Use this for initialization
        protected void Start()
        {
			spanEntity = GetComponent<NpcExistSpanEntity>();
            if (spanEntity != null)
            {
                spanEntity.Init();
            }
            ResetStart();
        }

        /// <summary>
        /// Rebuilds runtime state for currentPoint and currentBehaviorTreeName, so both must be set
        /// before this runs; currentPoint is dereferenced without a check.
        /// </summary>
        void ResetStart()
        {
			if (spanEntity != null)
            {
                spanEntity.OnResetNpc();
            }
            if (this.currentBehaviorTree != null)
            {
                this.currentBehaviorTree.DisableBehavior();
            }
            // When the name is unknown, FindBehaviorTree logs an error and the first BehaviorTree
            // component becomes current, with its name copied back.
            this.currentBehaviorTree = this.FindBehaviorTree(this.currentBehaviorTreeName);
            if (this.currentBehaviorTree == null)
            {
                this.currentBehaviorTree = this.GetComponent<BehaviorTree>();
                this.currentBehaviorTreeName = this.currentBehaviorTree.BehaviorName;
            }

            // A model is instantiated only when none exists, so a respawn keeps the previous model
            // unless OnSpawn replaced it.
            if (this.character != null && this.modelObject == null)
            {
                this.modelObject = UnityEngine.Object.Instantiate(this.character.GetCurrentHolder(), this.transform) as UnityEngine.GameObject;
                MobSpawner spawner = modelObject.GetComponent<MobSpawner>();
                if (spawner)
                {
                    modelObject = spawner.Spawn();
                }
                this.modelObject.transform.position = this.transform.position;
                this.modelObject.transform.rotation = this.transform.rotation;
            }
            if (this.modelObject != null)
            {
                this.animationChanger = EventAnimationService.GetEventSceneAnimationChanger(this.modelObject, true);
            }

            // The look-at weight starts at zero with no target, and the auto look-at routine takes
            // over from there.
            RootMotion.FinalIK.LookAtIK lookAtIK = EventAnimationService.GetLookAtIK(this.gameObject, true);
            if (lookAtIK != null)
            {
                lookAtIK.solver.IKPositionWeight = 0.0f;
                lookAtIK.solver.target = null;
                this.isEnableAutoLookAt = true;
            }

            // The agent is stopped and disabled before the transform is moved, so it does not pull
            // the NPC back.
            this.StopNavMeshAgent();

            this.transform.position = this.currentPoint.position;
            this.transform.rotation = this.currentPoint.rotation;
            this.RefleshActiveObjects();
            this.currentBehaviorTreeEnabled = true;
            // Clearing sitting first makes RefreshSitState seat the NPC again from currentPoint
            // when the state says to sit.
            this.sitting = false;
            this.RefreshSitState();
            this.ChangeIdleAnimation(true);
            this.ResetSpring();
            this.moveState = MoveState.Finished;
            this.AddSceneSequencerCallback();
            this.AddConversationCallBack();
            this.started = true;
        }

        /// <summary>
        /// Destroys the old model first; a null prefab leaves the NPC without a model.
        /// animationChanger is only looked up again in ResetStart.
        /// </summary>
        public UnityEngine.GameObject ChangeModelObject(UnityEngine.GameObject modelPrefab)
        {
            if (this.modelObject != null)
            {
                this.animationChanger = null;
                UnityEngine.Object.Destroy(this.modelObject);
                this.modelObject = null;
            }
            if (modelPrefab == null)
            {
                return null;
            }
            this.modelObject = UnityEngine.Object.Instantiate(modelPrefab, this.transform) as UnityEngine.GameObject;
            MobSpawner spawner = modelObject.GetComponent<MobSpawner>();
            if (spawner)
            {
                modelObject = spawner.Spawn();
            }
            this.modelObject.transform.position = this.transform.position;
            this.modelObject.transform.rotation = this.transform.rotation;
            return this.modelObject;
        }

        /// <summary>
        /// Reinitialises a pooled NPC at a point with a tree name and a state.
        /// </summary>
        public void OnSpawn(NpcNavigationPoint point, string behaviorTreeName, NpcState state, UnityEngine.GameObject modelPrefab)
        {
            if (modelPrefab != null)
            {
                this.ChangeModelObject(modelPrefab);
            }
            else if (this.character != null && this.modelObject != null)
            {
                UnityEngine.GameObject holder = this.character.GetCurrentHolder();
                int length = UnityEngine.Mathf.Min(holder.name.Length, this.modelObject.name.Length);
                string modelName = this.modelObject.name.Substring(0, length);
                if (holder.name != modelName)
                {
                    if (this.modelObject != null)
                    {
                        this.animationChanger = null;
                        UnityEngine.Object.Destroy(this.modelObject);
                        this.modelObject = null;
                    }
                    this.modelObject = UnityEngine.Object.Instantiate(holder, this.transform) as UnityEngine.GameObject;
                    MobSpawner spawner = modelObject.GetComponent<MobSpawner>();
                    if (spawner)
                    {
                        modelObject = spawner.Spawn();
                    }
                    this.modelObject.transform.position = this.transform.position;
                    this.modelObject.transform.rotation = this.transform.rotation;
                }
            }
            
            this.despawned = false;
            
            // Clears waits, overrides and movement so that nothing from the previous life carries
            // over.
            this.ResetStateParam();
            this.moveTargetRelay = null;
            this.moveRoute = null;
            this.moveTarget = null;
            this.relayCornerIndex = 0;
            this.moveRoutePointNo = 0;
            this.sitting = false;
            this.startPoint = point;
            this.currentPoint = point;
            this.state = state;
            this.nextState = null;
            this.currentBehaviorTreeName = behaviorTreeName;
            this.restartBehaviorTree = false;

            // While scenes are started, visibility follows the exist span; otherwise
            // OnStartedScenes decides later.
            if (this.sceneStarted)
            {
                bool activeSpan = true;
                if (spanEntity != null)
                {
                    activeSpan = spanEntity.InActiveSpan();
                }
                this.gameObject.SetActive(activeSpan);
            }

            this.FieldActionEventAnimationHelperSetup();

            // Before the first Start, ResetStart is left to Start so it does not run twice.
            if (this.started)
            {
                this.ResetStart();
            }
        }

        /// <summary>
        /// Unsubscribes, stops the tree and hides the object. sceneStarted is set back to true so
        /// that the next OnSpawn can activate it directly.
        /// </summary>
        public void OnDespawn()
        {
            this.RemoveSceneSequencerCallback();
            this.RemoveConversationCallback();
            this.CurrentBehaviorTreeDisableBehavior();
            this.gameObject.SetActive(false);
            if (this.conversationActor != null)
            {
                this.conversationActor.Clear();
            }
            if (this.destoryModelObject)
            {
                UnityEngine.Object.Destroy(this.modelObject);
                this.modelObject = null;
                this.animationChanger = null;
            }
            NpcStateSubject stateSubject = this.GetComponent<NpcStateSubject>();
            if (stateSubject != null)
            {
                stateSubject.DestroyStateUI();
            }
            this.character = null;
            this.despawned = true;
            this.sceneStarted = true;
        }

        /// <summary>
        /// Unsubscribes the static and singleton events so that they do not keep calling into a
        /// destroyed component.
        /// </summary>
        private void OnDestroy() {
            this.RemoveSceneSequencerCallback();
            this.RemoveConversationCallback();
        }

        /// <summary>
        /// Subscribes only once, guarded by the flag.
        /// </summary>
        private void AddSceneSequencerCallback()
        {
            if (this.addSceneCallBack == false)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnDestroyedScenes += this.OnDestroyedScenes;
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes += this.OnStartedScenes;
                this.addSceneCallBack = true;
            }
        }

        /// <summary>
        /// Skips unsubscription when CheckInstance yields no SceneSequencer instance, for example
        /// during teardown.
        /// </summary>
        private void RemoveSceneSequencerCallback()
        {
            if (this.addSceneCallBack && SingletonMonoBehaviour<SceneSequencer>.CheckInstance)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnDestroyedScenes -= this.OnDestroyedScenes;
                SingletonMonoBehaviour<SceneSequencer>.Instance.OnStartedScenes -= this.OnStartedScenes;
                this.addSceneCallBack = false;
            }
        }

        private void AddConversationCallBack()
        {
            if (this.addConversationCallBack == false)
            {
                ConversationSequencer.OnStarted += this.OnStatedConversation;
                ConversationSequencer.OnFinished += this.OnFinishedConversation;
                this.addConversationCallBack = true;
            }
        }

        private void RemoveConversationCallback()
        {
            if (this.addConversationCallBack)
            {
                ConversationSequencer.OnStarted -= this.OnStatedConversation;
                ConversationSequencer.OnFinished -= this.OnFinishedConversation;
                this.addConversationCallBack = false;
            }
        }

        /// <summary>
        /// True only while a conversation runs and this GameObject is its speaker; Update does
        /// nothing during that time.
        /// </summary>
        bool InConversationSpeaker
        {
            get {
                if (ConversationSequencer.InConversation && SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject() == this.gameObject)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Marks scenes as not started, stops the agent and hides the NPC until OnStartedScenes.
        /// </summary>
        void OnDestroyedScenes()
        {
            this.sceneStarted = false;
            if (this.gameObject != null)
            {
                this.StopNavMeshAgent();
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The NPC stays hidden during quest conversations, after a despawn, outside its exist span
        /// and during event scenes.
        /// </summary>
        bool OnStartedScenesGameObjectActivable()
        {
            if (SingletonMonoBehaviour<QuestExecuter>.Instance.InQuestConversetion)
            {
                return false;
            }
            if (this.despawned)
            {
                return false;
            }
            if (spanEntity != null && !spanEntity.InActiveSpan())
            {
                return false;
            }
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An already active object gets no OnEnable, so its visibility is refreshed here directly;
        /// otherwise SetActive(true) triggers OnEnable, which does the refresh.
        /// </summary>
        void OnStartedScenes()
        {
            this.sceneStarted = true;
            if (this.OnStartedScenesGameObjectActivable() == false)
            {
                if (this.gameObject.activeSelf)
                {
                    this.gameObject.SetActive(false);
                }
                return;
            }

            if (this.gameObject.activeSelf)
            {
                this.RefleshActiveObjects();
            }
            else
            {
                this.gameObject.SetActive(true);
            }

            this.FieldActionEventAnimationHelperSetup();
        }

        /// <summary>
        /// Reacts only when this NPC is the speaker and its point's scene is loaded: it pauses the
        /// agent, faces the player and looks at them for as long as the conversation lasts.
        /// </summary>
        void OnStatedConversation()
        {
            if (!this.ExistPlayingScene)
            {
                return;
            }

            if (SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject() != this.gameObject)
            {
                return;
            }

            if (this.navMeshAgent != null && this.navMeshAgent.enabled)
            {
                this.navMeshAgent.Stop();
            }
            if (this.animationChanger == null)
            {
                return;
            }

            UnityEngine.GameObject player = UnityEngine.GameObject.FindGameObjectWithTag("Player");

            if (player == null)
            {
                return;
            }

            this.conversationRotationBackup = this.transform.rotation;
            // The player position uses this NPC's height, so the turn stays level.
            UnityEngine.Vector3 targetPos = new UnityEngine.Vector3(player.transform.position.x, this.transform.position.y, player.transform.position.z);
            UnityEngine.Quaternion look = UnityEngine.Quaternion.LookRotation(targetPos - this.transform.position);
            
            // A seated NPC keeps its body rotation and only turns its head.
            if (!this.sitting)
            {
                this.StartCoroutine(TrunToTarget(5.0f, look, new ConditionMethod(InConversation)));
            }

            this.StartLookAt(player, new ConditionMethod(InConversation));

            this.ChangeIdleAnimation();
        }

        /// <summary>
        /// Blends the head toward a target until the condition fails, which by default is
        /// StopLookAt.
        /// </summary>
        public void StartLookAt(UnityEngine.GameObject lookAtTarget, ConditionMethod condition = null)
        {
            if (lookAtTarget == null)
            {
                return;
            }

            RootMotion.FinalIK.LookAtIK lookAtIK = EventAnimationService.GetLookAtIK(this.gameObject, true);
            if (lookAtIK == null)
            {
                return;
            }

            // An IK component that is already enabled while auto look-at is off belongs to another
            // look-at, so this call gives way.
            if (lookAtIK.enabled && !this.isEnableAutoLookAt)
            {
                return;
            }

            UnityEngine.Quaternion look = UnityEngine.Quaternion.LookRotation(lookAtTarget.transform.position - this.transform.position);  

            float angle = UnityEngine.Mathf.DeltaAngle(this.transform.rotation.eulerAngles.y, look.eulerAngles.y);
            // A seated NPC ignores targets behind it. For example, facing yaw 0 with the target at
            // yaw 170 gives a delta of 170, which is over 150, so nothing happens.
            if (this.sitting && UnityEngine.Mathf.Abs(angle) > 150.0f)
            {
                return;
            }

            if (condition == null)
            {
                condition = new ConditionMethod(InEnableLookAt);
            }
            this.enableLookAt = true;
            this.StartCoroutine(this.StartLookAtIKInner(0.5f, lookAtTarget, condition));
        }

        /// <summary>
        /// Only clears the flag; the coroutine notices on its next frame and blends out.
        /// </summary>
        public void StopLookAt()
        {
            this.enableLookAt = false;
        }

        private bool InEnableLookAt()
        {
            return this.enableLookAt;
        }

        private bool InConversation()
        {
            return ConversationSequencer.InConversation;
        }

        /// <summary>
        /// True while no move is running; used as the turn-back condition, so starting a move
        /// cancels the turn.
        /// </summary>
        private bool OutConversation()
        {
            return this.moveState == MoveState.Finished;
        }

        /// <summary>
        /// Restores the behaviour that was paused when the conversation started.
        /// </summary>
        void OnFinishedConversation()
        {
            if (SingletonMonoBehaviour<QuestExecuter>.Instance.InQuestConversetion)
            {
                return;
            }
            if (!this.ExistPlayingScene)
            {
                return;
            }

            if (SingletonMonoBehaviour<ConversationSequencer>.Instance.GetSpeakerObject() != this.gameObject)
            {
                return;
            }

            // A NavMesh move that was paused resumes with the walk animation. Other move phases
            // are left alone, and only an idle NPC turns back.
            if (this.moveState == MoveState.MoveToTargetNavMesh)
            {
                if (this.navMeshAgent != null)
                {
                    this.ChangeMoveAnimation();
                    this.navMeshAgent.Resume();
                }
                return;
            }
            else if (this.moveState != MoveState.Finished)
            {
                return;
            }

            if (this.sitting == false)
            {
                this.StartCoroutine(TrunToTarget(5.0f, this.conversationRotationBackup, new ConditionMethod(OutConversation)));
            }
            this.ChangeIdleAnimation();
        }

        /// <summary>
        /// Compares component by component with Mathf.Approximately instead of an exact vector
        /// comparison.
        /// </summary>
        bool ApproximatelyVector3(UnityEngine.Vector3 left, UnityEngine.Vector3 right)
        {
            return UnityEngine.Mathf.Approximately(left.x, right.x) && UnityEngine.Mathf.Approximately(left.y, right.y) && UnityEngine.Mathf.Approximately(left.z, right.z);
        }

        /// <summary>
        /// Each frame slerps by trunSpeed times deltaTime of the remaining angle. For example, at 5
        /// and 60 fps it closes about 8% per frame and stops under 0.1 degree, when the condition
        /// fails, or when the state disables field actions.
        /// </summary>
        public System.Collections.IEnumerator TrunToTarget(float trunSpeed, UnityEngine.Quaternion look, ConditionMethod condition = null)
        {
            UnityEngine.Vector3 potition = this.transform.position;
            while (true)
            {
                if (condition != null && !condition())
                {
                    break;
                }
                if (this.state != null && this.state.disableFieldAction)
                {
                    break;
                }
                float angle = UnityEngine.Quaternion.Angle(this.transform.rotation, look);
                if (angle >= 0.1f)
                {
                    this.transform.rotation = UnityEngine.Quaternion.Slerp(this.transform.rotation, look, trunSpeed * UnityEngine.Time.deltaTime);
                    yield return null;
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Disables auto look-at, aims the solver at the target's IK head when it has one, and
        /// raises the weight from its current value to 1 over the given duration. It then holds
        /// while the condition stays true and hands over to StopLookAtIK.
        /// </summary>
        public System.Collections.IEnumerator StartLookAtIKInner(float duration, UnityEngine.GameObject target, ConditionMethod condition = null)
        {
            RootMotion.FinalIK.LookAtIK lookAtIK = EventAnimationService.GetLookAtIK(this.gameObject, true);
            if (lookAtIK == null)
            {
                yield break;
            }
            this.isEnableAutoLookAt = false;
            // Waits one frame so that AutoLookAtIK sees the cleared flag before this routine
            // writes the solver target.
            yield return null;
            RootMotion.FinalIK.LookAtIK targetLookAtIK = EventAnimationService.GetLookAtIK(target, true);
            if (targetLookAtIK != null && targetLookAtIK.solver.head != null)
            {
                lookAtIK.solver.target = targetLookAtIK.solver.head.transform;
            }
            else
            {
                lookAtIK.solver.target = target.transform;
            }

            lookAtIK.enabled = true;
            float startWeight = lookAtIK.solver.IKPositionWeight;
            float t = 0.0f;
            while (true)
            {
                yield return null;

                if (condition != null && !condition())
                {
                    break;
                }

                // t advances by deltaTime over duration. For example, 0.5 s at 60 fps adds about
                // 0.033 per frame and reaches full weight after about 30 frames.
                t += (Time.deltaTime / duration);
                float weight = UnityEngine.Mathf.Lerp(startWeight, 1.0f, t);
                if (t >= 1.0f)
                {
                    lookAtIK.solver.IKPositionWeight = 1.0f;
                    break;
                }
                else
                {
                    lookAtIK.solver.IKPositionWeight = weight;
                }
            }
            // With a null condition the routine ends at full weight and no blend-out starts.
            if (condition != null)
            {
                while (condition())
                {
                    yield return null;
                }
            }
            else
            {
                yield break;
            }
            this.StartCoroutine(StopLookAtIK(duration));
        }

        /// <summary>
        /// Lowers the weight from its current value to 0 over the duration, then disables the IK
        /// and hands the head back to auto look-at.
        /// </summary>
        public System.Collections.IEnumerator StopLookAtIK(float duration)
        {
            LookAtIK lookAtIK = EventAnimationService.GetLookAtIK(this.gameObject, true);
            if (lookAtIK == null)
            {
                yield break;
            }

            float startWeight = lookAtIK.solver.IKPositionWeight;
            float t = 0.0f;
            while (true)
            {
                yield return null;
                
                t += (Time.deltaTime / duration);
                float weight = UnityEngine.Mathf.Lerp(startWeight, 0.0f, t);

                
                if (t >= 1.0f)
                {
                    lookAtIK.solver.IKPositionWeight = 0.0f;
                    break;
                }
                else
                {
                    lookAtIK.solver.IKPositionWeight = weight;
                }
            }
            lookAtIK.enabled = false;
            this.isEnableAutoLookAt = true;
        }

        /// <summary>
        /// Endless per-frame loop that runs while the component is enabled and asks
        /// AutoLookAtManager for a target whenever auto look-at is allowed.
        /// </summary>
        public System.Collections.IEnumerator AutoLookAtIK()
        {
            AutoLookAtManager autoLookAtManager = SingletonMonoBehaviour<AutoLookAtManager>.CheckInstance;
            float lookAtSpeed = 2.0f;
            float lookAtWeightMax = 1.0f;
            float lookAtKeepTimeMin = 4.0f;
            float lookAtKeepTimeMax = 7.0f;
            // Slot 0 holds this NPC's own AutoLookAtTarget target; slot 1 holds the last target
            // that was kept past its random keep time, and both are passed to the manager for
            // exclusion.
            Transform[] lookAtOmitList = new Transform[2];
            AutoLookAtTarget autoLookAtTarget = GetComponent<AutoLookAtTarget>();
            if (autoLookAtTarget)
            {
                lookAtOmitList[0] = autoLookAtTarget.Target;
            }
            Transform currentLookAtTarget = null;
            float currentLookAtWeight = 0.0f;
            float lookAtKeepTime = UnityEngine.Random.Range(lookAtKeepTimeMin, lookAtKeepTimeMax);

            LookAtIK lookAtIK = EventAnimationService.GetLookAtIK(this.gameObject, true);
            while (true)
            {
                if (lookAtIK == null)
                {
                    lookAtIK = EventAnimationService.GetLookAtIK(this.gameObject, true);
                }
                if (this.isEnableAutoLookAt)
                {
                    Transform newTarget = autoLookAtManager.Get(this.transform, lookAtOmitList);
                    // A change of target first fades the weight down at 2 per second; the target
                    // swaps only at weight 0. For example, a swap from full weight takes 0.5 s.
                    if (currentLookAtTarget != newTarget)
                    {
                        currentLookAtWeight -= Time.deltaTime * lookAtSpeed;
                        currentLookAtWeight = UnityEngine.Mathf.Clamp01(currentLookAtWeight);
                        if (currentLookAtWeight <= 0.0f)
                        {
                            currentLookAtTarget = newTarget;
                        }
                    }
                    else if (currentLookAtTarget != null)
                    {
                        currentLookAtWeight += Time.deltaTime * lookAtSpeed;
                        currentLookAtWeight = UnityEngine.Mathf.Min(currentLookAtWeight, lookAtWeightMax);
                        lookAtKeepTime -= Time.deltaTime;
                        // After 4 to 7 seconds on one target, that target goes into the omit list
                        // and a new keep time is drawn.
                        if (lookAtKeepTime < 0.0f)
                        {
                            lookAtOmitList[1] = currentLookAtTarget;
                            lookAtKeepTime = UnityEngine.Random.Range(lookAtKeepTimeMin, lookAtKeepTimeMax);
                        }
                    }
                    lookAtIK.solver.IKPositionWeight = currentLookAtWeight;
                    lookAtIK.solver.target = currentLookAtTarget;
                    lookAtIK.enabled = true;
                }
                else
                {
                    // While auto look-at is off, the routine only resets its own state, leaving
                    // the solver to the explicit look-at.
                    currentLookAtTarget = null;
                    currentLookAtWeight = 0.0f;
                    lookAtKeepTime = UnityEngine.Random.Range(lookAtKeepTimeMin, lookAtKeepTimeMax);
                    lookAtOmitList[1] = null;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Every 2 seconds it jitters avoidance priority around the value captured at start.
        /// Integer Random.Range excludes the upper bound, so an origin of 50 gives 47 to 52.
        /// </summary>
        public System.Collections.IEnumerator NavMeshPriorityChange()
        {
            int originNavMeshPriority = navMeshAgent.avoidancePriority;
            UnityEngine.WaitForSeconds waitSec = new UnityEngine.WaitForSeconds(2.0f);

            while (true)
            {
                navMeshAgent.avoidancePriority = originNavMeshPriority + UnityEngine.Random.Range(-3, 3);
                yield return waitSec;
            }
        }

        /// <summary>
        /// Hides the model, colliders and field action parts when the current point's scene has no
        /// GameObject; otherwise it shows them and force-replays the last requested animation.
        /// </summary>
        void RefleshActiveObjects()
        {
            if (this.gameObject.activeSelf == false)
            {
                return;
            }

            if (this.ExistPlayingScene == false)
            {
                this.navMeshAgent.enabled = false;
                this.EnableObjects(false);
                return;
            }
            this.EnableObjects(true);
            this.ChangeAnimation(this.animationName, true, false, true, true, false, this.animationAttachments);
        }

        /// <summary>
        /// Toggles every presentation and interaction part together, each one only when present.
        /// </summary>
        private void EnableObjects(bool enable)
        {
            if (this.modelObject != null)
            {
                this.modelObject.SetActive(enable);
            }
            if (this.fieldActionAdapter != null)
            {
                this.fieldActionAdapter.enabled = enable;
            }
            if (this.fieldActionGuide != null)
            {
                this.fieldActionGuide.enabled = enable;
            }
            if (this.fieldAction != null)
            {
                this.fieldAction.enabled = enable;
            }
            if (this.stateSubject != null)
            {
                this.stateSubject.SetEnable(enable);
            }
            if (this.cachedColliders != null)
            {
                foreach (Collider col in this.cachedColliders)
                {
                    col.enabled = enable;
                }
            }
        }

        /// <summary>
        /// True when the current point resolves to a GameObject; this decides between NavMesh and
        /// corner movement and whether the NPC is shown.
        /// </summary>
        public bool ExistPlayingScene {
            get {
                if (this.currentPoint == null)
                {
                    return false;
                }
                return this.currentPoint.GetGameObject() != null;
            }
        }

        /// <summary>
        /// The name and attachments are stored before any check, so a request made while hidden is
        /// replayed later by RefleshActiveObjects.
        /// </summary>
        public void ChangeAnimation(string name, bool force, bool blend, bool loop, bool isResetFace, bool isFadeAlpha, NpcState.AttachmentState[] attatchments)
        {
            this.animationName = name;
            this.animationAttachments = attatchments;
            if (this.ExistPlayingScene == false)
            {
                return;
            }

            if (this.modelObject == null)
            {
                return;
            }
            if (this.animationChanger == null)
            {
                return;
            }
            if (this.gameObject.activeSelf == false)
            {
                return;
            }
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene)
            {
                return;
            }

            // Without force, the call is skipped when the base clip already ends with this name
            // and no face clip is set; a set face clip lets the change go through.
            if (this.animationChanger != null)
            {
                if (!force)
                {
                    int index = this.animationChanger.CurrentBaseClipName.IndexOf(this.animationName);
                    if (index >= 0)
                    {
                        string currentMoveAnime = this.animationChanger.CurrentBaseClipName.Substring(index);
                        if (currentMoveAnime == this.animationName)
                        {
                            if (string.IsNullOrEmpty(this.animationChanger.CurrentFaceClipName))
                            {
                                return;
                            }
                        }
                    }
                }
            }

            this.StartCoroutine(this.ChangeAnimationInternal(this.animationName, force, blend, loop, isResetFace, isFadeAlpha));
        }

        /// <summary>
        /// Stops any running change, then waits until the changer is idle and active, giving up if
        /// the point's scene unloads meanwhile.
        /// </summary>
        public System.Collections.IEnumerator ChangeAnimationInternal(string animationName, bool force, bool blend, bool loop, bool isResetFace, bool isFadeAlpha)
        {
            if (this.modelObject == null)
            {
                yield break;
            }
            if (this.animationChanger == null)
            {
                yield break;
            }

            if (this.ExistPlayingScene == false)
            {
                yield break;
            }

            this.animationChanger.RunningChangeAnimationProcStop();
            while (this.animationChanger.IsRunningChangeAnimationProc || this.animationChanger.IsActiveAndEnabled == false)
            {
                if (this.ExistPlayingScene == false)
                {
                    yield break;
                }
                yield return null;
            }
			string clipName;
			// A name that does not resolve to a clip changes nothing, including attachments.
			if(AnimationNameHelper.TryToClipName(out clipName, animationChanger, animationName))
			{
				 // The direct change resets alpha at once; the fade path brings alpha back in from
				 // 0.
				 if (isFadeAlpha == false)
				 {
					 this.animationChanger.ChangeAnimation(clipName, force, blend, loop, isResetFace, -1.0f);
					 this.animationChanger.ResetAlpha();
				 }
				 else
				 {
					 this.animationChanger.ChangeAnimationFadeAlpha(clipName, isResetFace, 0.0f, 0.05f, 0.3f, true);
				 }

				 if (animationName == "@Sleep")
				 {
					  this.animationChanger.ChangeEye("@Close");
				 }

				 // Uses the field rather than a parameter, so the attachments of the most recent
				 // request apply.
				 this.ApplyAttachments(this.animationAttachments);
			}
        }

        /// <summary>
        /// Applies each mesh's visibility in order and skips null entries; null or empty arrays do
        /// nothing.
        /// </summary>
        private void ApplyAttachments(NpcState.AttachmentState[] attatchments)
        {
            if (attatchments == null)
            {
                return;
            }
            if (attatchments.Length == 0)
            {
                return;
            }
            foreach (NpcState.AttachmentState attact in attatchments)
            {
                if (attact == null)
                {
                    continue;
                }
                this.animationChanger.SetVisibleAttachment(attact.meshName, attact.visible);
            }
        }

        /// <summary>
        /// Called when the relay point is reached, and it decides the next phase from there.
        /// </summary>
        private void ArrivedRelayPoint()
        {
            this.currentPoint = this.moveTargetRelay;
            // At the final target, a route moves on to its next point through MoveStart; otherwise
            // the NPC rotates to the point's facing and goes idle.
            if (this.moveTargetRelay == this.moveTarget)
            {
                if (this.moveRoute != null)
                {
                    this.moveRoutePointNo++;
                    if (this.moveRoutePointNo < this.moveRoute.points.Count)
                    {
                        this.moveTarget = this.moveRoute.points[moveRoutePointNo];
                        this.moveState = MoveState.MoveStart;
                        return;
                    }
                    else
                    {
                        this.moveRoute = null;
                        this.moveRoutePointNo = 0;
                    }
                }
                this.moveState = MoveState.RotateToTarget;
                this.ChangeIdleAnimation();
            }
            else
            {
                // At an intermediate point, the next leg is planned on the following frame by
                // MoveStart.
                this.moveState = MoveState.MoveStart;
                if (this.moveTarget.area == this.currentPoint.area)
                {
                    return;
                }
                NpcNavigationArea.NpcNavigationAreaEntrance areaEntrance = this.currentPoint.FindClosestAreaEntrance(this.moveTarget.area, transform.position);
                // Standing on the entrance toward the target's area: when the appearance point is
                // in another scene, or the entrance is marked warp, the NPC teleports there. If
                // that point is the target, the move finishes without the rotate phase.
                if (this.currentPoint == areaEntrance.entrancePoint)
                {
                    if (this.currentPoint.Scene != areaEntrance.appearancePoint.Scene || areaEntrance.warp)
                    {
                        this.currentPoint = areaEntrance.appearancePoint;
                        this.transform.position = this.currentPoint.position;
                        this.ResetSpring();
                        this.transform.rotation = this.currentPoint.rotation;
                        if (this.currentPoint == this.moveTarget)
                        {
                            this.ChangeIdleAnimation();
                            this.moveState = MoveState.Finished;
                        }
                    }
                    this.RefleshActiveObjects();
                }
            }
        }

        /// <summary>
        /// Picks the relay for the next leg, then starts it with the NavMeshAgent or with manual
        /// corners.
        /// </summary>
        private void MoveStart()
        {
            if (this.moveState != MoveState.MoveStart)
            {
                return;
            }

            if (this.moveTarget.area != this.currentPoint.area)
            {
                NpcNavigationArea.NpcNavigationAreaEntrance areaEntrance = this.currentPoint.FindClosestAreaEntrance(this.moveTarget.area, this.transform.position);
                // Already on the closest entrance: in the same scene it walks to the appearance
                // point; otherwise it counts as arrived at once, so ArrivedRelayPoint performs the
                // scene crossing.
                if (this.currentPoint == areaEntrance.entrancePoint)
                {
                    if (areaEntrance.area.scene == this.currentPoint.area.scene)
                    {
                        this.moveTargetRelay = areaEntrance.appearancePoint;
                    }
                    else
                    {
                        this.moveTargetRelay = this.currentPoint;
                        this.ArrivedRelayPoint();
                        return;
                    }
                }
                else
                {
                    // Not yet at the entrance, so the entrance itself becomes the relay.
                    this.moveTargetRelay = areaEntrance.entrancePoint;
                }
            }
            else
            {
                this.moveTargetRelay = this.moveTarget;
            }

            if (this.ExistPlayingScene)
            {
                UnityEngine.Vector3 targetPos = this.moveTargetRelay.position;
                // The agent stays disabled between legs, so it is warped to the current transform
                // and its old path is cleared before the new destination is set.
                this.navMeshAgent.enabled = true;
                this.navMeshAgent.Warp(this.transform.position);
                this.navMeshAgent.ResetPath();
                this.navMeshAgent.SetDestination(targetPos);
                this.moveState = MoveState.MoveToTargetNavMesh;
            }
            else
            {
                // Without a loaded scene, the NPC follows stored corners from currentPoint toward
                // the relay, starting at the index nearest its position.
                this.relayCornerIndex = this.currentPoint.FindNextCornerIndex(this.moveTargetRelay, this.transform.position);
                this.moveState = MoveState.MoveToTarget;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (SingletonMonoBehaviour<SceneSequencer>.Instance.IsLoading)
            {
                return;
            }

            if (InConversationSpeaker)
            {
                return;
            }
            if (ConversationSequencer.IsStoryConversation)
            {
                return;
            }

            // Re-enables the current tree every frame while it is marked enabled.
            this.CurrentBehaviorTreeUpdateEnable();

            // A forced state wins over every wait in this frame; the waits are cleared later by
            // ResetStateParam in the restart.
            if (this.forceOverWriteState != null)
            {
                this.nextState = this.forceOverWriteState;
                this.forceOverWriteState = null;
                this.restartBehaviorTree = true;
            }
            else
            {
                if (this.waitNotify != null)
                {
                    // A received notify counts only when no restart is already pending, and it
                    // zeroes both timers so the timeout path stays quiet.
                    if (this.restartBehaviorTree == false)
                    {
                        if (this.receivedNotify)
                        {
                            this.restartBehaviorTree = true;
                            this.nextState = this.notifyNextState;
                            this.waitTime = 0.0f;
                            this.waitGameTime.SetTicks(0);
                        }
                    }
                }

                if (waitTime > 0.0f)
                {
                    elapsedTime += UnityEngine.Time.deltaTime;

                    if (elapsedTime >= waitTime)
                    {
                        this.restartBehaviorTree = true;
                    }
                }

                if (this.waitGameTime.Ticks > 0)
                {
                    // For example, a start at 1000 ticks with a wait of 500 restarts once the
                    // clock reaches 1500.
                    if (SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Ticks >= this.waitGameTimeStart.Ticks + this.waitGameTime.Ticks)
                    {
                        this.restartBehaviorTree = true;
                        // On timeout, the orders given for cancellation are dropped once and the
                        // list is cleared.
                        if (this.timeOutCancelOrders != null)
                        {
                            if (this.orderContractor != null)
                            {
                                this.orderContractor.DropOrder(this.timeOutCancelOrders);
                            }
                            this.timeOutCancelOrders = null;
                        }
                    }
                }
               
               
                if (this.waitTimeSlot != null)
                {
                    bool res = this.waitTimeSlot.Within(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
                    if (this.waitTimeSlotWithin)
                    {
                        if (res)
                        {
                            this.restartBehaviorTree = true;
                        }
                    }
                    else
                    {
                        if (!res)
                        {
                            this.restartBehaviorTree = true;
                        }
                    }
                }
                if (staffWaitOrder)
                {
                    if (this.orderContractor != null && this.staffEntity != null)
                    {
                        // Polled every frame; a non-null state means a reservation succeeded and
                        // becomes the next state.
                        NpcState state = this.staffEntity.TryReserveOrderAndUnoccupy(0);
                        if (state != null)
                        {
                            this.nextState = state;
                            this.restartBehaviorTree = true;
                        }
                    }
                }

                if (this.lostReserveOrderState != null)
                {
                    // Losing the reservation stops the move, clears all orders and restarts into
                    // the lost-reservation state.
                    if (this.orderContractor != null && !this.orderContractor.ExistStaffReserveOrder())
                    {
                        this.MoveStop();
                        this.nextState = this.lostReserveOrderState;
                        this.orderContractor.ClearOrder();
                        this.restartBehaviorTree = true;
                    }
                }
            }

            if (this.moveTarget != null)
            {
                switch (this.moveState)
                {
                    case MoveState.MoveStart:
                        this.MoveStart();
                        this.ChangeMoveAnimation();
                        break;
                    
                    case MoveState.MoveToTargetNavMesh:
                        // When the scene unloads mid-leg, the leg is planned again for manual
                        // corner movement.
                        if (!ExistPlayingScene)
                        {
                            this.moveState = MoveState.MoveStart;
                            break;
                        }
                        if (navMeshAgent.pathPending)
                        {
                            break;
                        }
                        // Off-mesh links are finished immediately instead of being traversed.
                        if (this.navMeshAgent.isOnOffMeshLink)
                        {
                            this.navMeshAgent.CompleteOffMeshLink();
                        }
                        float nearDistance = 0.1f;
                        // Arrival means less than 0.1 units of path left; the agent is then
                        // disabled before ArrivedRelayPoint may teleport the transform.
                        if (this.navMeshAgent.remainingDistance > nearDistance)
                        {
                            break;
                        }
                        this.navMeshAgent.enabled = false;
                        this.ArrivedRelayPoint();
                        break;

                    case MoveState.MoveToTarget:
                        // When the scene loads mid-leg, the leg is planned again on the NavMesh.
                        if (ExistPlayingScene)
                        {
                            this.moveState = MoveState.MoveStart;
                            break;
                        }
                        UnityEngine.Vector3[] corners = currentPoint.FindCorners(this.moveTargetRelay);
                        // Manual movement reuses the agent's speed setting even though the agent
                        // is disabled.
                        float moveSpeed = this.navMeshAgent.speed;
                        // An index outside the corner list starts again from the first corner.
                        if (this.relayCornerIndex < 0 || corners.Length <= this.relayCornerIndex)
                        {
                            this.relayCornerIndex = 0;
                        }

                        UnityEngine.Vector3 targetPos = new UnityEngine.Vector3();
                        if (corners.Length > 0)
                        {
                            targetPos = corners[this.relayCornerIndex];
                        }
                        else
                        {
                            targetPos = this.currentPoint.position;
                        }
                        float deltaAngularSpeed = moveSpeed * UnityEngine.Time.deltaTime;
                        this.transform.position = UnityEngine.Vector3.MoveTowards(this.transform.position, targetPos, deltaAngularSpeed);

                        // A corner counts as reached when the NPC is closer than one frame's step.
                        // For example, speed 2 at 0.02 s gives 0.04 units; after the last corner,
                        // the index is clamped and the relay counts as reached.
                        if (UnityEngine.Vector3.Distance(this.transform.position, targetPos) < deltaAngularSpeed)
                        {
                            this.relayCornerIndex++;
                            if (corners.Length <= this.relayCornerIndex)
                            {
                                this.relayCornerIndex = corners.Length - 1;
                                this.ArrivedRelayPoint();
                            }
                        }
                        break;

                    case MoveState.RotateToTarget:
                        // Same slerp as TrunToTarget, at a fixed speed of 5, until the NPC is
                        // within 0.1 degree of the target point's rotation.
                        float turnAngularSpeed = 5.0f;
                        UnityEngine.Quaternion rotTarget = this.moveTarget.rotation;
                        float angle = UnityEngine.Quaternion.Angle(this.transform.rotation, rotTarget);

                        if (angle >= 0.1f)
                        {
                            this.transform.rotation = UnityEngine.Quaternion.Slerp(this.transform.rotation, rotTarget, turnAngularSpeed * UnityEngine.Time.deltaTime);
                        }
                        else
                        {
                            this.moveState = MoveState.Finished;
                        }
                        break;

                    // Commits the target as currentPoint and clears moveTarget, which ends the
                    // switch from the next frame on.
                    case MoveState.Finished:
                        this.restartBehaviorTree = true;
                        this.currentPoint = this.moveTarget;
                        this.moveTarget = null;

                        break;
                }
            }

            // prevState is recorded even when nextState is null and the state stays the same.
            if (this.restartBehaviorTree)
            {
                this.prevState = this.state;
                if (this.nextState != null)
                {
                    this.state = nextState;
                    this.nextState = null;
                }

                if (this.stateSubject != null)
                {
                    this.stateSubject.ChangeState(this.state);
                }

                if (this.fieldActionObject != null && this.state != null)
                {
                    this.fieldActionObject.SetActive(!this.state.disableFieldAction);
                }

                // Clears all waits and overrides before the tree runs again, so the tree's next
                // Start* calls begin clean; timeOutCancelOrders and the move fields are left
                // unchanged.
                this.ResetStateParam();

                if (this.currentBehaviorTreeName != this.currentBehaviorTree.BehaviorName)
                {
                    this.currentBehaviorTree = this.FindBehaviorTree(this.currentBehaviorTreeName);
                }

                this.CurrentBehaviorTreeEnableBehavior();

                this.restartBehaviorTree = false;
            }
        }

        /// <summary>
        /// A new pool member counts as despawned until OnSpawn.
        /// </summary>
        public void SetPool(NpcPoolEntity pool)
        {
            this.pool = pool;
            this.despawned = true;
        }

        public bool IsDespawned {
            get {
                return this.despawned;
            }
        }

        /// <summary>
        /// Stands up by restoring the pose saved when the NPC sat down, and requests a fade for the
        /// next animation.
        /// </summary>
        void ResetSitState()
        {
            if (this.sitting)
            {
                this.sitting = false;

                this.isRequestFadeAlpha = true;
                this.transform.position = this.standPosition;
                this.transform.rotation = UnityEngine.Quaternion.Euler(this.standRotation);
            }
        }

        /// <summary>
        /// Seats the NPC only when the state says to sit and currentPoint's option is a Seat; once
        /// either no longer holds, the NPC stands up again.
        /// </summary>
        void RefreshSitState()
        {
            NpcNavigationPoint targetPoint = null;
            if (this.state != null)
            {
                if (this.state.sitting)
                {
                    targetPoint = this.currentPoint;
                }
            }
            Seat sit = null;

            if (targetPoint != null)
            {
                sit = (targetPoint.option as Seat);
            }

            if (sit != null && this.sitting == false)
            {
                UnityEngine.Vector3 pos = this.currentPoint.position;
                
                float height = 0.2F;
				Vector3 offset = Vector3.zero;
				if(sit != null)
				{
					// The seat height lifts the point position, and the chair offset depends on
					// the character's body type and the point's rotation, so character must be set
					// here.
					height = sit.offset.height;
					offset = ChairOffsetHelper.CalculateOffset(character.chairOffsetBodyType,sit.offset.chairOffset,currentPoint.rotation);
				}
                
                UnityEngine.Vector3 stand = new UnityEngine.Vector3(pos.x, pos.y + height, pos.z);
                // The current pose is saved before moving onto the seat, so that ResetSitState can
                // return to it.
                this.standPosition = this.transform.position;
                this.standRotation = this.transform.eulerAngles;
                this.transform.position = stand + offset;
                this.transform.rotation = this.currentPoint.rotation;
                if (this.animationChanger)
                {
                    this.animationChanger.ResetSpringManager();
                }

                this.sitting = true;
                this.isRequestFadeAlpha = true;
            }
            else if (sit == null && this.sitting)
            {
                this.ResetSitState();
            }
        }

        /// <summary>
        /// The flag is set even without a tree; Update then keeps re-enabling whatever tree is
        /// current.
        /// </summary>
        private void CurrentBehaviorTreeEnableBehavior()
        {
            if (this.currentBehaviorTree != null)
            {
                this.currentBehaviorTree.EnableBehavior();
            }
            this.currentBehaviorTreeEnabled = true;
        }

        private void CurrentBehaviorTreeDisableBehavior()
        {
            if (this.currentBehaviorTree != null)
            {
                this.currentBehaviorTree.DisableBehavior();
            }
            this.currentBehaviorTreeEnabled = false;
        }

        /// <summary>
        /// Runs each frame from Update.
        /// </summary>
        private void CurrentBehaviorTreeUpdateEnable()
        {
            if (this.currentBehaviorTreeEnabled)
            {
                this.currentBehaviorTree.EnableBehavior();
            }
        }

        /// <summary>
        /// Clears occupation and reserved orders, then either returns the NPC to its pool or
        /// respawns it in place from its start settings.
        /// </summary>
        public void ResetGameTime()
        {
            if (this.despawned)
            {
                return;
            }

            // 店員はリセット前に占有解除
            if (this.occupier != null)
            {
                OccupyService.Unoccupy(occupier);
            }

            // 予約済みのリプレイス作業が残っていたら捨てる
            if (this.orderContractor != null)
            {
                this.orderContractor.ClearOrder();
            }

            if (this.pool != null)
            {
                // Customers go back through CustomerSpawner; other pooled NPCs go through
                // NpcSystem.
                if (this.pool.npcPool == SingletonMonoBehaviour<CustomerSpawner>.Instance.pool)
                {
                    SingletonMonoBehaviour<CustomerSpawner>.Instance.DespawnCustomer(this.pool.npcPool, this.gameObject);
                }
                else
                {
                    NpcSystem.Despawn(this, this.pool.npcPool);
                }
                return;
            }

            // Every tree is disabled, not only the current one, before OnSpawn rebuilds state; the
            // null prefab keeps or rebuilds the model from character.
            if (this.behaviorTrees != null)
            {
                foreach (BehaviorTree bt in this.behaviorTrees)
                {
                    bt.DisableBehavior();
                }
            }
            this.OnSpawn(this.startPoint, this.startBehaviorTreeName, this.startState, null);
        }

        /// <summary>
        /// The coroutines start even for a despawned NPC, since they are tied to enabling and not
        /// to spawning.
        /// </summary>
        void OnEnable()
        {
            if (this.autoLookAtIKRoutine == null)
            {
                this.autoLookAtIKRoutine = this.AutoLookAtIK();
                StartCoroutine(this.autoLookAtIKRoutine);
            }
            if (this.navMeshePriorityChangeRoutine == null)
            {
                this.navMeshePriorityChangeRoutine = this.NavMeshPriorityChange();
                StartCoroutine(this.navMeshePriorityChangeRoutine);
            }

            if (this.despawned)
            {
                return;
            }

            this.RefleshActiveObjects();

            // The agent's path does not survive deactivation, so an unfinished move in a loaded
            // scene is planned again.
            if (this.moveTarget != null)
            {
               if (this.moveState != MoveState.Finished)
               {
                    if (ExistPlayingScene)
                    {
                        this.moveState = MoveState.MoveStart;
                    }
               }
            }
        }

        /// <summary>
        /// Clears the handles so that the next OnEnable starts fresh coroutines.
        /// </summary>
        void OnDisable()
        {
            if (this.autoLookAtIKRoutine != null)
            {
                StopCoroutine(this.autoLookAtIKRoutine);
                this.autoLookAtIKRoutine = null;
            }
            if (this.navMeshePriorityChangeRoutine != null)
            {
                StopCoroutine(this.navMeshePriorityChangeRoutine);
                this.navMeshePriorityChangeRoutine = null;
            }
        }

        void OnDrawGizmos()
        {
        }
        
        /// <summary>
        /// Ends the rotate phase, so the next Update commits the target.
        /// </summary>
        protected void OnRotateToTargetComplete()
        {
            this.moveState = MoveState.Finished;
        }

        /// <summary>
        /// Resets the first SpringManager found in the children, so that secondary motion does not
        /// swing after a teleport.
        /// </summary>
        protected void ResetSpring()
        {
            SpringManager sm = base.GetComponentInChildren<SpringManager>();
            if (sm != null)
            {
                sm.ResetSpring();
            }
        }

        /// <summary>
        /// Stops the agent only while it is enabled, then disables it in every case.
        /// </summary>
        private void StopNavMeshAgent()
        {
            if (this.navMeshAgent != null)
            {
                if (this.navMeshAgent.enabled)
                {
                    this.navMeshAgent.Stop();
                }
                this.navMeshAgent.enabled = false;
            }
        }

        /// <summary>
        /// Only a FieldActionNpc gets its event animation helper set up.
        /// </summary>
        private void FieldActionEventAnimationHelperSetup()
        {
            if (this.fieldAction != null)
            {
                FieldActionNpc fieldActionnpc = this.fieldAction as FieldActionNpc;
                if (fieldActionnpc != null)
                {
                    fieldActionnpc.EventAnimationHelperSetup();

                }
            }
        }

        /// <summary>
        /// Clears everything a wait or override may set; moveTarget, nextState, forceOverWriteState
        /// and timeOutCancelOrders are left to their own code paths.
        /// </summary>
        private void ResetStateParam()
        {
            this.waitGameTime.SetTicks(0);
            this.elapsedTime = 0.0f;
            this.waitTime = 0.0f;
            this.receivedNotify = false;
            this.waitNotify = null;
            this.notifyNextState = null;

            this.idleAnimationName = string.Empty;
            this.moveAnimationName = string.Empty;

            this.waitTimeSlot = null;
            this.staffWaitOrder = false;

            this.lostReserveOrderState = null;
        }
    }
}
