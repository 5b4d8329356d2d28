/*
 * Shared base for screen-fade commands. Subclasses call StartFade with a mode, and the
 * TransitionFadeScreen singleton calls WaitFade when the fade ends. Subclasses override
 * OnFadeFinished to act at that moment. waitUntilFinished decides whether Continue runs right
 * after the fade starts or only after it ends.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    public class FadeCommandBase : Command
    {
        public TransitionDuration duration;
        public FloatData durationSeconds;
        public bool waitUntilFinished = true;

        protected virtual void OnFadeFinished()
        {
        }

        protected void StartFade(TransitionFadeScreen.FadeMode fadeMode)
        {
            TransitionFadeScreen fadeScreen = TransitionFadeScreen.Instance;
            // A positive durationSeconds overrides the TransitionDuration asset; zero or a
            // negative value falls back to the asset.
            if (durationSeconds.Value > 0f)
            {
                fadeScreen.StartFade(fadeMode, durationSeconds.Value, WaitFade);
            }
            else
            {
                fadeScreen.StartFade(fadeMode, duration, WaitFade);
            }

            // Only one of the two Continue calls ever runs, because this one and the one in
            // WaitFade test the same flag with opposite results.
            if (!waitUntilFinished)
            {
                Continue();
            }
        }

        private void WaitFade()
        {
            OnFadeFinished();
            if (waitUntilFinished)
            {
                Continue();
            }
        }

        public override string GetSummary()
        {
            string summary = "defualt";
            if (duration != null)
            {
                summary = duration.name + " " + duration.duration + "s";
            }

            // Seconds take precedence here too: 0.5 gives '0.5s:wait' even when a duration asset
            // is set.
            if (durationSeconds.Value > 0f)
            {
                summary = durationSeconds.Value + "s";
            }

            return summary + (waitUntilFinished ? ":wait" : string.Empty);
        }

        public override Color GetButtonColor()
        {
            return new Color32(216, 228, 170, 255);
        }
    }
}
