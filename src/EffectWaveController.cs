/*
 * Shows or hides stacked wave layers by level. SetWaveEffect turns on every layer whose SortLayer
 * is at or below the given value and turns off the rest, changing only layers whose IsActive
 * differs. SetLayerEnable toggles the layer's SpriteSwitcher image plus its optional extra effect
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRIMELIN
{
    public class EffectWaveController : MonoBehaviour
    {
        [System.Serializable]
        public class WaveLayer : CookActionEffectLayer
        {
            public SpriteSwitcher wave;
            public Image waveEffect;
        }

        [SerializeField]
        private WaveLayer[] layers;

        public void SetWaveEffect(int sortLayer)
        {
            foreach (var layer in layers)
            {
                var active = layer.IsActive;
                var isTarget = layer.SortLayer <= sortLayer;
                if (active)
                {
                    if (isTarget) { continue; }

                    layer.IsActive = false;
                    SetLayerEnable(layer, false);
                }
                else
                {
                    if (!isTarget) { continue; }

                    layer.IsActive = true;
                    SetLayerEnable(layer, true);
                }
            }
        }

        private void SetLayerEnable(WaveLayer layer, bool isEnable)
        {
            // wave.ImageUI is assigned in the SpriteSwitcher's Start, so this needs that Start to
            // have run; only the Image component is toggled, not its object.
            layer.wave.ImageUI.enabled = isEnable;
            if (layer.waveEffect) { layer.waveEffect.gameObject.SetActive(isEnable);}
        }
    }
}
