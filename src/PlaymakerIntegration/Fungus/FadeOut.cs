/*
 * PlayMaker action that starts a screen fade-out. It finishes at once, or, when waitFadeOut is
 * set, waits until TransitionFadeScreen calls OnFadeOutFinished, with OnUpdate polling the flag.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace BRIMELIN.PlaymakerIntegration.Fungus
{
    [ActionCategory("BRIMELIN")]
    public class FadeOut : FsmStateAction
    {
        public bool waitFadeOut = true;
        bool fadeOutFinished;
        public override void Reset()
        {
            fadeOutFinished = false;
        }

        public override void OnEnter()
        {
            if (!waitFadeOut)
            {
                SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut();
                Finish();
                return;
            }
            // Cleared before the fade starts, so a flag left over from an earlier run cannot end
            // this state early.
            fadeOutFinished = false;
            SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut(null,OnFadeOutFinished);
        }
        public void OnFadeOutFinished()
        {
            fadeOutFinished = true;
        }
        public override void OnUpdate()
        {
            if (fadeOutFinished)
            {
                this.Finish();
            }
        }
    }
}
