/*
 * Fills one of two gauge images by current/max, either at once through UpdateGauge or over time
 * through a coroutine started by StartGaugeAnim. Only one animation runs at a time: starting a new
 * one stops the old one. SkipGaugeAnim stops it and jumps to the given value on the gauge the last
 * animation used. IsAnimationFinished lets callers wait for the animation or decide to skip it.
 */
using UnityEngine;
using System.Collections;

namespace BRIMELIN {

public class HealthGauge : MonoBehaviour {
	[SerializeField]
	private UnityEngine.UI.Image gaugeUI = null;

	[SerializeField]
	private UnityEngine.UI.Image secondGugeUI = null;

	private IEnumerator coroutine;

	private bool isSecondAnim = false;

	private bool isAnimationFinished = false;

	public UnityEngine.UI.Image GaugeUI {
		get {
			return this.gaugeUI;
		}
	}

	public bool IsAnimationFinished {
		get {
			return this.isAnimationFinished;
		}
	}

	public void SetGaugeColor(Color color) {
		this.gaugeUI.color = color;
	}

	public void UpdateGauge(float current, float max, bool isSecondGauge = false) {
		// Returns when the first gauge is unassigned, even if the second gauge was requested.
		if (this.gaugeUI == null) {
			return;
		}
		// For example, 30 of 120 gives fill 0.25; ratios below 0 or above 1 are clamped.
		var per = current / max;
		per = Mathf.Clamp(per, 0.0f, 1.0f);

		var ui = isSecondGauge? this.secondGugeUI : this.gaugeUI;
		ui.gameObject.SetActive(true);
		ui.fillAmount = per;
	}

	public void StartGaugeAnim(float max, float from, float to, float time, bool isSecond = false) {
		if (this.coroutine != null) {
			base.StopCoroutine(this.coroutine);
		}
		this.isSecondAnim = isSecond;
		this.coroutine = this.GaugeAnimation(max, from, to, time, isSecond);
		base.StartCoroutine(this.coroutine);
	}

	public void SkipGaugeAnim(float current, float max) {
		if (this.coroutine != null) {
			base.StopCoroutine(this.coroutine);
			this.coroutine = null;
		}
		this.UpdateGauge(current, max, this.isSecondAnim);
		this.isAnimationFinished = true;
	}

	IEnumerator GaugeAnimation(float max, float from, float to, float time, bool isSecond = false) {
		this.isAnimationFinished = false;
		float t = 0.0f;
		while( t < time ) {
			// t can pass time on the last step, but Lerp clamps t/time to 1, leaving the gauge
			// exactly at to. A time of 0 skips the loop and finishes without updating the gauge.
			t += PauseManager.DeltaTime;
			var current = Mathf.Lerp(from, to, t/time);
			this.UpdateGauge(current, max, isSecond);
			yield return null;
		}
		this.isAnimationFinished = true;
	}
}

} // namespace BRIMELIN
