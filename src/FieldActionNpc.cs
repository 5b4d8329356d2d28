/*
 * Lets an NPC act as a field action that either runs a cafe job through PlayableCafeWorks or
 * starts a conversation when the player presses Action. Update keeps IsLocalEnable and Priority in
 * step with what the cafe state allows, but it handles input only while the manager has marked
 * this action active. IsRunning is set when a job or a talk starts. It is cleared by a
 * conversation-finished event, by an animation-finished callback or by a failed step, which frees
 * the manager to pick again. Taking an order is split between a polling coroutine and the end of
 * the memo animation.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class FieldActionNpc : FieldAction
    {
        /// <summary>
        /// Clip name that OnAnimationFinished compares against to complete order taking.
        /// </summary>
        private static readonly string AnimNameMemo = "@Memo";

        /// <summary>
        /// Guide text ID used whenever no cafe job is available.
        /// </summary>
        private static readonly string TextIdDefault = "Action08";

        private NpcStateSubject npcStateSubject = null;
        private ConversationTrigger conversationTrigger = null;
        private FieldActionManager fieldActionManager = null;
        private FieldActionGuide fieldActionGuide = null;
        private EventAnimationHelper eventAnimationHelper = null;
        /// <summary>
        /// Last text ID sent to the guide, compared each frame against the newly computed one.
        /// </summary>
        private string textId = TextIdDefault;

        private void Start()
        {
            // NPC components are looked up on parents because this object sits under the NPC,
            // which Update also reaches as transform.parent when starting a talk.
            npcStateSubject = GetComponentInParent<NpcStateSubject>();
            conversationTrigger = GetComponentInParent<ConversationTrigger>();
            // This is a static event, so OnDestroy unsubscribes from it to keep calls from
            // reaching a destroyed object.
            ConversationSequencer.OnFinished += ConversationOnFinished;

            fieldActionManager = Utility.FindComponent<FieldActionManager>("FieldActionPoints");
            fieldActionGuide = GetComponent<FieldActionGuide>();

            eventAnimationHelper = new EventAnimationHelper();
            eventAnimationHelper.Setup();
            eventAnimationHelper.OnAnimationFinished += OnAnimationFinished;
        }

        private void OnDestroy()
        {
            ConversationSequencer.OnFinished -= ConversationOnFinished;
            if (eventAnimationHelper != null)
            {
                eventAnimationHelper.OnAnimationFinished -= OnAnimationFinished;
            }
        }
        
        private void Update()
        {
            // IsCheckCafeWorks is true except while serving can be finished.
            IsCheckCafeWorks = (IsEnableEndServing()) ? false : true;

            // Without a conversation the NPC has nothing else to offer, so it can be selected only
            // while some cafe job is available; the setter is called only when the value changes.
            if (conversationTrigger == null)
            {
                bool isEnable = IsEnableCafeWorks();
                if (IsLocalEnable != isEnable)
                {
                    IsLocalEnable = isEnable;
                }
            }

            // Everything below runs only for the action the manager has chosen.
            if (!IsActive)
            {
                return;
            }

            // The helper is set up again whenever its animator is missing, before it is updated.
            if (eventAnimationHelper.IsAnimatorNull)
            {
                eventAnimationHelper.Setup();
            }
            eventAnimationHelper.Update();

            UpdateActionGuide();

            // Cafe jobs take precedence over conversation, and IsRunning stops a second press from
            // starting another job.
            if (!IsRunning && InputHelper.GetButtonDown(InputAlias.Action))
            {
                if (IsEnableCafeWorks())
                {
                    IsRunning = true;
                    DoCafeWorks();
                }
                else if (conversationTrigger != null)
                {
                    GameObject npc = transform.parent.gameObject;
                    // IsRunning is set only if the talk actually started; otherwise the NPC stays
                    // selectable.
                    if (FieldActionConversation.Talk(npc, conversationTrigger.conversation))
                    {
                        IsRunning = true;
                    }
                }
            }
        }

        private void ConversationOnFinished()
        {
            // Clears IsRunning whenever the sequencer raises OnFinished, whichever conversation
            // ended.
            IsRunning = false;
        }

        public void EventAnimationHelperSetup()
        {
            // Does nothing before Start has created the helper or while the object is inactive in
            // the hierarchy.
            if (eventAnimationHelper == null)
            {
                return;
            }
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            eventAnimationHelper.Setup();
        }

        private void OnAnimationFinished(string clipName)
        {
            // The memo clip ends order taking. Look-at and attachment are dropped and the event
            // ends, and only then is the order registered with StartOrdering.
            if (clipName == AnimNameMemo)
            {
                npcStateSubject.Npc.StopLookAt();
                eventAnimationHelper.EventEnd(false, true);
                eventAnimationHelper.SetVisibleAttachment(false);
                IsRunning = false;
                if (PlayableCafeWorks.Instance.StartOrdering(npcStateSubject))
                {   // オーダー開始、注文メモをとる。  Start taking order, start taking memo of order memo.
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeOrderGet);
                }
                else
                {
                    Debug.LogWarning($"StartOrdering: TryTakeOrder is failure.");
                }
            }
            else if (clipName == "Serve")
            {
                if (IsEnableEndServing())
                {
                    PlayableCafeWorks.Instance.EndServing();
                    PlayableCafeWorks.TutorialData tutorial = PlayableCafeWorks.Instance.Tutorial;
                    // The tutorial step advances only while the tutorial is in its serving stage.
                    if (tutorial.IsInServing())
                    {
                        tutorial.ServingEnd();
                    }
                }
                // Cleared whether or not serving could still be ended when the clip finished.
                IsRunning = false;
            }
        }

        private bool IsEnableCafeWorks()
        {
            return IsEnableStartOrdering() || IsEnableEndServing() || IsEnableStartCleaning();
        }

        private System.Collections.IEnumerator WaitOrderCustomerResponse(NpcStateSubject npcStateSubject)
        {
            PlayableCafeWorks.CustomerInOrderResult result;
            // Polls the customer's answer once per frame until it is no longer Wait.
            while (true)
            {
                result = PlayableCafeWorks.Instance.GetCustomerInOrderResult(npcStateSubject);
                if (result != PlayableCafeWorks.CustomerInOrderResult.Wait)
                {
                    break;
                }
                yield return null;
            }

            // WaitServe starts the memo animation, and IsRunning stays set until
            // OnAnimationFinished sees that clip end.
            if (result == PlayableCafeWorks.CustomerInOrderResult.WaitServe)
            {
                eventAnimationHelper.EventStart();
                eventAnimationHelper.LookAtTarget(this.transform);
                eventAnimationHelper.ChangeAnimation(AnimNameMemo, false, true, true, true);
                GameObject npc = eventAnimationHelper.Character;
                npcStateSubject.Npc.StartLookAt(npc);
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeOrderMemo);
            }
            else if (result == PlayableCafeWorks.CustomerInOrderResult.NotAteLeft)
            {
                // The customer left, so the run ends and the pending order is cancelled.
                IsRunning = false;
                PlayableCafeWorks.Instance.ChancelTakeOrder();
            }
            else
            {   // 予定外の結果  Unexpected result
                Debug.LogError($"PlayerCafeWorks お客からのレスポンスが予期した値ではありません。");
                IsRunning = false;
                PlayableCafeWorks.Instance.ChancelTakeOrder();
            }
        }

        private void DoCafeWorks()
        {
            // Checks run in a fixed order (ordering, then serving, then cleaning), so an NPC that
            // meets several conditions gets the first one.
            if (IsEnableStartOrdering())
            {
                // On failure IsRunning is cleared at once; on success the coroutine and the memo
                // animation complete the job.
                if (PlayableCafeWorks.Instance.TryOrdering(npcStateSubject))
                {   // お客からのレスポンスを待つ。  Wait for a response from the customer.
                    StartCoroutine(WaitOrderCustomerResponse(npcStateSubject));
                    GameObject npc = eventAnimationHelper.Character;
                    PlayableCafeWorks.Instance.ReceiveOrderEmotion.InstantiateEffect(npc);
                }
                else
                {
                    IsRunning = false;
                }
            }
            else if (IsEnableEndServing())
            {
                // IsRunning stays set here, and OnAnimationFinished clears it when a clip named
                // Serve finishes.
                eventAnimationHelper.LookAtTarget(this.transform);
                eventAnimationHelper.ServeEnd();
                SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeCookingPut);
            }
            else if (IsEnableStartCleaning())
            {
                // Here IsRunning is cleared only when cleaning fails to start.
                bool result = PlayableCafeWorks.Instance.StartCleaning(npcStateSubject);
                if (result)
                {
                    eventAnimationHelper.LookAtTarget(this.transform);
                    eventAnimationHelper.ServeStart("@ServeClean");
                    SEPlayer.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kCafeSettleGet);
                }
                else
                {
                    IsRunning = false;
                }
            }
        }

        private bool IsEnableStartOrdering()
        {
            return PlayableCafeWorks.Instance.IsEnableStartOrdering(npcStateSubject);
        }

        private bool IsEnableEndServing()
        {
            return PlayableCafeWorks.Instance.IsEnableEndServing(npcStateSubject);
        }

        private bool IsEnableStartCleaning()
        {
            return PlayableCafeWorks.Instance.IsEnableStartCleaning(npcStateSubject);
        }

        private void UpdateActionGuide()
        {
            string updateTextId = TextIdDefault;
            // Priority is 0 while a job is available and -1 otherwise. Against another priority 0
            // action this NPC therefore loses whenever it has no job, whatever the distances.
            if (IsEnableCafeWorks())
            {
                updateTextId = npcStateSubject.State.actionTextID;
                Priority = 0;
            }
            else
            {
                Priority = -1;
            }

            // ChangeGuide is called only when the ID differs from the last one sent, not every
            // frame.
            if (textId != updateTextId)
            {
                textId = updateTextId;
                fieldActionGuide.ChangeGuide(textId);
            }
        }
    }
}
