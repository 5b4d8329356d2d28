/*
 * Passes health to the HealthGauge's first gauge and tints it warningColor when the clamped ratio
 * is at or below warningLine, otherwise defaultColor.
 */
using UnityEngine;

namespace BRIMELIN {
public class DragonHealthGaugeFilter : MonoBehaviour {
	[SerializeField]
	private HealthGauge healthGauge = null;

	[SerializeField]
	private Color defaultColor = Color.white;

	[SerializeField]
	private Color warningColor = Color.white;

	[SerializeField]
	private float warningLine = 0.25f;

	public void UpdateGauge(float current, float max) {
		var per = current / max;
		per = Mathf.Clamp(per, 0.0f, 1.0f);

		this.healthGauge.UpdateGauge(current, max, false);

		// For example, 20 of 100 gives 0.2, which is under 0.25, so the warning color is used.
		var color = per <= this.warningLine ? this.warningColor : this.defaultColor;
		this.healthGauge.SetGaugeColor(color);
	}
}
} // namespace BRIMELIN
