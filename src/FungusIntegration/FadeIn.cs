/*
 * Fades in through the shared base, and once the fade ends it sets the fade screen colour back to
 * black, whatever colour a FadeOut used before.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN",
             "FadeIn",
             "フェードイン")]
    public class FadeIn : FadeCommandBase
    {
        public override void OnEnter()
        {
            StartFade(TransitionFadeScreen.FadeMode.FadeIn);
        }

        protected override void OnFadeFinished()
        {
            base.OnFadeFinished();
            TransitionFadeScreen.Instance.SetColor(Color.black);
        }
    }
}
