/*
 * Keeps the selected dragon spawned and bound to the player and the free-look camera, and swaps it
 * for another behind a white screen fade. The dragon array, the selected index and the change
 * request all live in the shared DragonStatus, which this component reads and writes. A request
 * comes from a debug button or from DragonStatus.IsRequestDragonChange. Update then drives the
 * state machine from Idle through FadeOut, ChangeDragon and FadeIn back to Idle, and the swap
 * itself happens on entering ChangeDragon while the screen is fully faded.
 */
using UnityEngine;
using UnityStandardAssets.Cameras;


namespace BRIMELIN
{
    public class SwitchDoragons : MonoBehaviour
    {


        /// <summary>
        /// Indexed the same way as DragonStatus.Dragons; a slot whose prefab is null is never
        /// spawned.
        /// </summary>
        [SerializeField]
        private GameObject[] dragonPrefabs;
        [SerializeField]
        private PlayerController player;
        /// <summary>
        /// Holds one spawn point per dragon index, used only when a dragon is first instantiated.
        /// It needs an entry for every index that can be spawned.
        /// </summary>
        [SerializeField]
        private Vector3[] generatePosition;

        [SerializeField]
        private FreeLookCam cam;
		/// <summary>
		/// Set after the first Update has spawned and bound the initially selected dragon, so that
		/// work runs only once.
		/// </summary>
		private bool setup = false;

        enum State
        {
            Idle,
            FadeOut,
            ChangeDragon,
            FadeIn,
        }

        private SimpleStateMachine<State> fsm;

        /// <summary>
        /// SetParam moves the current dragon into oldValidDragon, and ChangeDragon then warps the
        /// new dragon to that old position.
        /// </summary>
        private Transform currentValidDragon = null;
        private Transform oldValidDragon = null;
        /// <summary>
        /// Returns the cached dragon for the index. Otherwise it instantiates the dragon under this
        /// object, stores it in DragonStatus, also makes it the selected one and warps its
        /// NavMeshAgent to the spawn point. A null prefab returns null and leaves the slot empty.
        /// </summary>
        private GameObject GetDragon(int idx)
        {
            var ds = SingletonMonoBehaviour<DragonStatus>.Instance;
            if (ds.Dragons[idx])
            {
                return ds.Dragons[idx];
            }

            if (dragonPrefabs[idx] == null)
                return null;

            ds.Dragons[idx] = Instantiate(dragonPrefabs[idx], transform) as GameObject;
            ds.SelectDragon = idx;

            var nav = ds.Dragons[idx].GetComponent<UnityEngine.AI.NavMeshAgent>();
            if (nav)
            {
                nav.Warp(generatePosition[idx]);
            }

            return ds.Dragons[idx];
        }

        /// <summary>
        /// Requires a DragonAIController on the dragon, since it is used without a check. It points
        /// the AI at the player and gives the player and camera to the ride controls when a camera
        /// is set. It then resets the AI and records the dragon as current.
        /// </summary>
        private void SetParam(GameObject dragon)
        {
            var ai = dragon.GetComponent<DragonAIController>();
            ai.Target = player.transform;

            if (cam)
            {
                var ctrl = dragon.GetComponentInChildren<DragonRideControlManager>();
                if (ctrl)
                {
                    ctrl.SetPlayer(player.gameObject, cam);
                }
            }
            ai.ResetState();

            oldValidDragon = currentValidDragon;
            currentValidDragon = dragon.transform;
        }

        /// <summary>
        /// Uses the lookup that can search the scene, so a DragonStatus that was never cached still
        /// gets its dragons reset.
        /// </summary>
        private void OnDestroy()
        {
            if (SingletonMonoBehaviour<DragonStatus>.CheckInstance)
            {
                SingletonMonoBehaviour<DragonStatus>.Instance.ResetDragons();
            }
        }

        // Use this for initialization
        void Start()
        {
            // All four states must be registered before the first ChangeState, because ChangeState
            // looks the key up in the dictionary.
            fsm = new SimpleStateMachine<State>();
            fsm.Initialize();
            fsm.AddState(State.Idle
                , null, null, null);
            fsm.AddState(State.FadeOut
                , OnEnterFadeOut, OnUpdateFadeOut, null);
            fsm.AddState(State.ChangeDragon
                , OnEnterChangeDragon, OnUpdateChangeDragon, null);
            fsm.AddState(State.FadeIn
                , OnEnterFadeIn, OnUpdateFadeIn, null);

            fsm.ChangeState(State.Idle);
        }

        // Update is called once per frame
        void Update()
        {
			// Runs once, after Start has built the state machine. If the selected prefab is null,
			// nothing is bound, but setup still completes.
			if(!setup){
				var ds = SingletonMonoBehaviour<DragonStatus>.Instance;
				var dragon = GetDragon(ds.SelectDragon);
				if (dragon)
				{
					SetParam(dragon);
				}
				setup=true;
			}
			
            bool request = false;
            // The debug button counts only in a debug build, and only when no overlay UI, pause,
            // standard dialogue, story conversation or event scene is active.
            if (Debug.isDebugBuild && InputHelper.GetButtonDown(InputAlias.DebugSwitchDragon)
                && !SingletonMonoBehaviour<SceneSequencer>.Instance.IsOverlayUIScene
                && !PauseManager.IsPaused
                && SingletonMonoBehaviour<DialogueManager>.Instance.GetCurrentDialogueCount(DialogueManager.DialogType.Standard) <= 0
                && ConversationSequencer.IsStoryConversation == false
                && SingletonMonoBehaviour<SceneSequencer>.Instance.IsEventScene == false
                )
            {
                request = true;
            }
            if (request || SingletonMonoBehaviour<DragonStatus>.Instance.IsRequestDragonChange)
            {
                // A blocked request is not dropped. IsRequestDragonChange stays set until FadeIn
                // ends, so this check repeats every frame until the machine is Idle and every
                // dragon can be reset.
                if (fsm.Current == State.Idle && IsEnableChangeDragon())
                {
                    fsm.ChangeState(State.FadeOut);
                }
            }

            // Runs after a possible ChangeState, so a fade-out entered this frame also gets its
            // first update in the same frame.
            fsm.Update();
        }

        /// <summary>
        /// True only if every spawned dragon has its AI enabled and IeEnableResetState returns
        /// true. Empty slots are skipped, so with no dragons at all it returns true.
        /// </summary>
        bool IsEnableChangeDragon()
        {
            var ds = SingletonMonoBehaviour<DragonStatus>.Instance;
            foreach (var dragon in ds.Dragons)
            {
                if (dragon)
                {
                    var ai = dragon.GetComponent<DragonAIController>();
                    if (ai.enabled == false
                        || ai.IeEnableResetState() == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void ChangeDragon()
        {
            var ds = SingletonMonoBehaviour<DragonStatus>.Instance;
            // A request index of 0 means stepping to the next dragon through AddSelectDragon, so
            // index 0 cannot be requested directly. Any other value selects that index, and the
            // request is cleared either way.
            if (SingletonMonoBehaviour<DragonStatus>.Instance.RequestDragonChangeIndex == 0)
            {
                ds.AddSelectDragon();
            }
            else
            {
                UnityEngine.Debug.Log("RequestDragonChangeIndex " + SingletonMonoBehaviour<DragonStatus>.Instance.RequestDragonChangeIndex);
                ds.SelectDragon = SingletonMonoBehaviour<DragonStatus>.Instance.RequestDragonChangeIndex;
            }

            SingletonMonoBehaviour<DragonStatus>.Instance.RequestDragonChangeIndex = 0;

            // If the newly selected slot is still empty, no dragon matches it. Every spawned
            // dragon is then deactivated here, before the spawn below.
            foreach (var dragon in ds.Dragons)
            {
                if (dragon)
                {
                    var isSelect = (dragon == ds.Dragons[ds.SelectDragon]);
                    dragon.SetActive(isSelect);
                    if (isSelect)
                    {
                        SetParam(dragon);
                    }
                }
            }
            if (ds.Dragons[ds.SelectDragon] == null)
            {
                var dragon = GetDragon(ds.SelectDragon);
                if (dragon)
                {
                    ds.Dragons[ds.SelectDragon] = dragon;
                    SetParam(dragon);
                }
            }
            // Skipped for the first dragon ever bound, and for the Young or Adult phases outside
            // the field. For example, if the old dragon stood at (10, 0, 5), the new one is warped
            // to (10, 0, 5) and its grounder is reset.
            if (oldValidDragon != null && !IsInCafeAndOverYoung() && ds.Dragons[ds.SelectDragon])
            {
                var nav = ds.Dragons[ds.SelectDragon].GetComponent<UnityEngine.AI.NavMeshAgent>();
                if (nav)
                {
                    nav.Warp(oldValidDragon.position);
                }
                var cm = ds.Dragons[ds.SelectDragon].GetComponent<DragonCharacterMovement>();
                if (cm)
                {
                    cm.ResetGrounder();
                }
            }
            ds.ResetHealth();
        }

        /// <summary>
        /// True when the phase is Young or Adult and SceneSequencer reports not being in the field.
        /// </summary>
        private bool IsInCafeAndOverYoung()
        {
            return (
                (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Young
                || SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Adult)
                && !SceneSequencer.IsInField());
        }

        private void OnEnterFadeOut()
        {
            TransitionFadeScreen fadeOutScreen = SingletonMonoBehaviour<TransitionFadeScreen>.Instance;
            // White fade for the swap; OnUpdateFadeIn sets the colour back to black afterwards.
            fadeOutScreen.SetColor(Color.white);
            fadeOutScreen.StartFadeOut(null, null);
        }

        private void OnUpdateFadeOut()
        {
            // Polled every frame, and the swap starts only once the screen is fully faded.
            if (SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished)
            {
                fsm.ChangeState(State.ChangeDragon);
            }
        }

        private void OnEnterChangeDragon()
        {
            ChangeDragon();

            var ds = SingletonMonoBehaviour<DragonStatus>.Instance;
            // A sound plays only when the selected slot holds a dragon. Each listed phase plays
            // the joy sound for that same phase, and any other phase plays none.
            if (ds.Dragons[ds.SelectDragon])
            {
                //ダーゴン交換時は喜ぶ
                switch (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase)
                {
                    case DragonStatus.DragonPhase.Baby:
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kJoy, DragonStatus.DragonPhase.Baby);
                        break;
                    case DragonStatus.DragonPhase.Boy:
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kJoy, DragonStatus.DragonPhase.Boy);
                        break;
                    case DragonStatus.DragonPhase.Young:
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kJoy, DragonStatus.DragonPhase.Young);
                        break;
                    case DragonStatus.DragonPhase.Adult:
                        SingletonMonoBehaviour<SEPlayer>.Instance.PlayDragonMotionSE(SEPlayer.DragonMotionSE.kJoy, DragonStatus.DragonPhase.Adult);
                        break;
                }
            }

            // Holds the faded screen for 0.1 s, which at 60 fps is about six frames of
            // OnUpdateChangeDragon.
            waitTime = 0.1f;
        }

        private float waitTime = 0f;
        private void OnUpdateChangeDragon()
        {
            waitTime -= Time.deltaTime;
            if (waitTime > 0)
                return;

            fsm.ChangeState(State.FadeIn);
        }

        private void OnEnterFadeIn()
        {
            SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeIn(null, null);
        }

        private void OnUpdateFadeIn()
        {
            if (SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished)
            {
                // Clearing the flag here also discards any change requested while the transition
                // was running.
                SingletonMonoBehaviour<DragonStatus>.Instance.IsRequestDragonChange = false;
                // Restores black as the fade colour now that the white fade is done.
                SingletonMonoBehaviour<TransitionFadeScreen>.Instance.SetColor(Color.black);
                fsm.ChangeState(State.Idle);
            }
        }
    }
}
