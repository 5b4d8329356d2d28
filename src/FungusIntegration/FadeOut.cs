/*
 * Sets the fade screen to fadeColor, black by default, before starting a fade-out through the
 * shared base.
 */
using Fungus;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    [CommandInfo("BRIMELIN",
             "FadeOut",
             "フェードアウト")]
    public class FadeOut : FadeCommandBase
    {
        public Color fadeColor = Color.black;

        public override void OnEnter()
        {
            TransitionFadeScreen.Instance.SetColor(fadeColor);
            StartFade(TransitionFadeScreen.FadeMode.FadeOut);
        }

        public override string GetSummary()
        {
            // Black and white get short labels; any other colour falls back to Color.ToString,
            // appended after the base summary.
            string color = ":" + fadeColor.ToString();

            if (fadeColor == Color.black)
            {
                color = ":black";
            }
            else if(fadeColor == Color.white)
            {
                color = ":white";
            }

            return base.GetSummary() + color;
        }
    }
}
