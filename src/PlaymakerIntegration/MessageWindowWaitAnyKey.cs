/*
 * PlayMaker action that fires sendEvent on any key press, or on every update while debug auto-play
 * is on. It never calls Finish, so sending the event is the only way it leaves the state.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace BRIMELIN.PlaymakerIntegration
{
    [ActionCategory("BRIMELIN")]
    [Tooltip("MessageWindowWaitAnyKey")]
    public class MessageWindowWaitAnyKey : FsmStateAction
    {
        [RequiredField]
        public FsmEvent sendEvent;
        public override void Reset()
        {
            sendEvent = null;
        }

     
        public override void OnUpdate()
        {
            if( ConversationSequencer.IsDebugAutoPlay)
            {
                this.Fsm.Event(sendEvent);
            }
            if (Input.anyKeyDown)
            {
                this.Fsm.Event(sendEvent);
            }
        }
    }

}
