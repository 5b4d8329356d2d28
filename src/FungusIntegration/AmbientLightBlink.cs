/*
 * A Fungus command that saves the three RenderSettings ambient colours, then starts a coroutine
 * that swaps in the configured colours and restores the saved ones blinkCount times. It calls
 * Continue at once, so the flowchart moves on while the blink is still running.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN.FungusIntegration
{
    /// <summary>
    /// アンビエントライトをコントロールしてのブリンク
    /// </summary>
    [Fungus.CommandInfo(
        "BRIMELIN",
        "AmbientLightBlink",
        "アンビエントライトをコントロールしてのブリンク")]
    public class AmbientLightBlink : Fungus.Command
    {
        public Color ambientLightColor = Color.blue;
        public Color ambientEquatorColor = Color.blue;
        public Color ambientGroundColor = Color.blue;

        public int blinkCount = 4;
        public float blinkInterval = 0.2f;

        private Color originAmbientLight;
        private Color originAmbientEquatorColor;
        private Color originAmbientGroundColor;

        public override void OnEnter()
        {
            // The snapshot must be taken before the coroutine starts, because Blink restores these
            // saved values after each flash.
            originAmbientLight = RenderSettings.ambientLight;
            originAmbientEquatorColor = RenderSettings.ambientEquatorColor;
            originAmbientGroundColor = RenderSettings.ambientGroundColor;

            StartCoroutine(Blink());

            Continue();
        }

        private IEnumerator Blink()
        {
            // One WaitForSeconds serves both halves of every blink; with 4 blinks at 0.2 s the
            // effect lasts 8 waits, 1.6 s, and ends on the saved colours.
            var waitTime = new WaitForSeconds(blinkInterval);
            for (var i = 0; i < blinkCount; ++i)
            {
                RenderSettings.ambientLight = ambientLightColor;
                RenderSettings.ambientEquatorColor = ambientEquatorColor;
                RenderSettings.ambientGroundColor = ambientGroundColor;
                yield return waitTime;
                RenderSettings.ambientLight = originAmbientLight;
                RenderSettings.ambientEquatorColor = originAmbientEquatorColor;
                RenderSettings.ambientGroundColor = originAmbientGroundColor;
                yield return waitTime;
            }
        }
    }
}
