/*
 * Runs one configured step of the cafe minigame at a field point: ending an order, starting to
 * serve, ending a failed serve, or ending cleaning. Each frame, Update asks the PlayableCafeWorks
 * singleton whether that step is allowed and shows or hides the state UI when the answer changes.
 * When the point is active and Action is pressed, DoCafeWorks plays the character animation and
 * sound for the step. Starting to serve is reported to PlayableCafeWorks at once, while the other
 * steps are reported from OnAnimationFinished after their clip ends. IsRunning blocks further
 * presses in the meantime.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class FieldActionCafeWorks : FieldAction
    {
        /// <summary>
        /// Every switch in this class branches on this value, so one point performs exactly one
        /// step.
        /// </summary>
        [SerializeField]
        private Type type;
        [SerializeField]
        private GameObject stateUIPrefab;
        /// <summary>
        /// Applied once to the spawned CafeStateUI in CreateStateUI.
        /// </summary>
        [SerializeField]
        private CafeStateUI.State cafeState;

        /// <summary>
        /// Started for EndOrdering in DoCafeWorks and matched again in OnAnimationFinished to
        /// recognise that the ordering animation has ended.
        /// </summary>
        private static readonly string AnimNameStick = "@Stick";

        private FieldActionManager fieldActionManager;
        private EventAnimationHelper eventAnimationHelper;

        /// <summary>
        /// Child instance of stateUIPrefab, visible only while IsEnableCafeWorks returns true.
        /// </summary>
        private GameObject stateUIObj;

        private enum Type
        {
            EndOrdering = 0,
            StartServing,
            EndServingFailed,
            EndCleaning,
        }


        // Use this for initialization
        private void Start()
        {
            this.fieldActionManager = BRIMELIN.Utility.FindComponent<FieldActionManager>("FieldActionPoints");

            this.eventAnimationHelper = new EventAnimationHelper();
            this.eventAnimationHelper.Setup();
            // Subscribed here and removed in OnDestroy, so clip-end callbacks reach this point
            // only while it exists.
            this.eventAnimationHelper.OnAnimationFinished += this.OnAnimationFinished;

            this.CreateStateUI();

            this.IsCheckCafeWorks = false;
        }

        // OnDestroy is called when the MonoBehaviour will be destroyed
        private void OnDestroy()
        {
            // The helper is created only in Start, so it can still be null if the object is
            // destroyed before Start runs.
            if (this.eventAnimationHelper != null)
            {
                this.eventAnimationHelper.OnAnimationFinished -= this.OnAnimationFinished;
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // Only a change in the result acts, so the UI toggle and the sound fire once per
            // transition, not every frame. For example, false then true shows the UI and, on a
            // StartServing point, plays the cooking-done sound once.
            bool isEnable = this.IsEnableCafeWorks();
            if (this.IsLocalEnable != isEnable)
            {
                this.IsLocalEnable = isEnable;
                this.stateUIObj.SetActive(this.IsLocalEnable);

                if (this.IsLocalEnable && this.type == Type.StartServing)
                {
                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeCookingDone);
                }
            }

            // The enable check above runs even when inactive, but the helper tick and input are
            // handled only while IsActive.
            if (!this.IsActive)
            {
                return;
            }

            this.eventAnimationHelper.Update();

            // IsRunning is set before DoCafeWorks so presses on later frames are ignored. It is
            // cleared inside DoCafeWorks for StartServing and unknown types, and otherwise in
            // OnAnimationFinished.
            if (!this.IsRunning && InputHelper.GetButtonDown(InputAlias.Action))
            {
                this.IsRunning = true;
                this.DoCafeWorks();
            }
        }

        /// <summary>
        /// Clip names other than the stick clip and "Serve" are ignored.
        /// </summary>
        private void OnAnimationFinished(string clipName)
        {
            // スティック入れる専用アニメーション
            if (clipName == AnimNameStick)
            {
                // The event is closed before EndOrdering is reported, and IsRunning is released so
                // the point can be used again.
                this.eventAnimationHelper.EventEnd(false, true);
                this.IsRunning = false;
                SingletonMonoBehaviour<PlayableCafeWorks>.Instance.EndOrdering();
                return;
            }

            // サーブ専用のアニメーション
            if (clipName == "Serve" && this.type != Type.StartServing)
            {
                // StartServing points are excluded from this branch, so it covers the two settle
                // steps started with ServeEnd. The manager is asked again which one applies: a
                // failed serve is checked before cleaning. The tutorial cleaning stage is closed
                // only on the cleaning path.
                if (SingletonMonoBehaviour<PlayableCafeWorks>.Instance.IsEnableEndServingFailed())
                {
                    SingletonMonoBehaviour<PlayableCafeWorks>.Instance.EndServingFailed();
                }
                else if (SingletonMonoBehaviour<PlayableCafeWorks>.Instance.IsEnableEndCleaning())
                {
                    SingletonMonoBehaviour<PlayableCafeWorks>.Instance.EndCleaning();

                    PlayableCafeWorks.TutorialData tutorial = SingletonMonoBehaviour<PlayableCafeWorks>.Instance.Tutorial;
                    if (tutorial.IsInCleaning())
                    {
                        tutorial.CleaningEnd();
                    }
                }
                // Released even when neither end step is currently enabled.
                this.IsRunning = false;
                return;
            }
        }

        private bool IsEnableCafeWorks()
        {
            // Without a PlayableCafeWorks instance every point reports disabled, which keeps its
            // UI hidden.
            if (SingletonMonoBehaviour<PlayableCafeWorks>.IsNullInstance)
            {
                return false;
            }

            switch (this.type)
            {
            case Type.EndOrdering:
                return SingletonMonoBehaviour<PlayableCafeWorks>.Instance.IsEnableEndOrdering();
            case Type.StartServing:
                return SingletonMonoBehaviour<PlayableCafeWorks>.Instance.IsEnableStartServing();
            case Type.EndServingFailed:
                return SingletonMonoBehaviour<PlayableCafeWorks>.Instance.IsEnableEndServingFailed();
            case Type.EndCleaning:
                return SingletonMonoBehaviour<PlayableCafeWorks>.Instance.IsEnableEndCleaning();
            default:
                return false;
            }
        }

        private void DoCafeWorks()
        {
            Type action = this.type;
            switch (action)
            {
            // Only ordering opens an event with EventStart, and its completion waits for the stick
            // clip to end.
            case Type.EndOrdering:
                this.eventAnimationHelper.EventStart();
                this.eventAnimationHelper.LookAtTarget(this.transform);
                this.eventAnimationHelper.ChangeAnimation(AnimNameStick);
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeOrderPut);
                break;
            case Type.StartServing:
                // The manager decides first. Animation and sound play only when it returns true,
                // and IsRunning is released immediately because no clip end is awaited here.
                bool isSuccess = SingletonMonoBehaviour<PlayableCafeWorks>.Instance.StartServing();
                if (isSuccess)
                {
                    this.eventAnimationHelper.LookAtTarget(this.transform);
                    this.eventAnimationHelper.ServeStart(string.Empty);

                    SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeCookingGet);
                }
                this.IsRunning = false;
                break;
            // Both settle steps run the same animation and sound; which end call is made is
            // decided later in OnAnimationFinished.
            case Type.EndServingFailed:
                this.eventAnimationHelper.LookAtTarget(this.transform);
                this.eventAnimationHelper.ServeEnd();
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeSettlePut);
                break;
            case Type.EndCleaning:
                this.eventAnimationHelper.LookAtTarget(this.transform);
                this.eventAnimationHelper.ServeEnd();
                SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeSettlePut);
                break;
            default:
                this.IsRunning = false;
                break;
            }
        }

        private void CreateStateUI()
        {
            // Created at the point's position as its child, then hidden until Update first sees
            // the step enabled.
            this.stateUIObj = GameObject.Instantiate(this.stateUIPrefab, this.transform.position, Quaternion.identity, this.transform) as GameObject;
            this.stateUIObj.SetActive(false);

            CafeStateUI cafeStateUI = this.stateUIObj.GetComponent<CafeStateUI>();
            cafeStateUI.SetState(this.cafeState);
        }
    }
}
