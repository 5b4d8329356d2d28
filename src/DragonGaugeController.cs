/*
 * When the menu visibility attachment reports the UI as visible, refreshes the selected dragon's
 * health gauge and the stamina gauge from DragonStatus each frame. Shown values are eased toward
 * the real ones by UpdateHealthVisual and kept in healthVisual and staminaVisual between frames.
 * The health gauge shows only when the selected dragon slot is filled, and the stamina gauge only
 * while riding and not at full stamina.
 */
using UnityEngine;

namespace BRIMELIN {
public class DragonGaugeController : MonoBehaviour {
	// HP周り
	[SerializeField]
	private DragonHealthGaugeFilter healthGauge = null;
	/// <summary>
	/// Eased health drawn on the gauge; it starts at 0, so the gauge fills up from empty on first
	/// display.
	/// </summary>
	private float healthVisual;

	//　スタミナゲージ
	[SerializeField]
	private DragonStaminaGauge staminaGauge = null;
	private float staminaVisual;

	[SerializeField]
	private MenuUIVisibleAttachment visibleAttachment = null;

	void Update () {
		// UIの表示非表示を判断する
		this.visibleAttachment.CheckShowHide();
		bool visible = this.visibleAttachment.IsVisible;

		// 表示しているならUIの更新を行う
		if (visible) {
			// ドラゴンのHPUI処理
			if (healthGauge) {
				this.HealthUpdate();
			}

			// スタミナゲージ処理
			if (staminaGauge) {
				this.StaminaUpdate();
			}
		}
	}

	void HealthUpdate() {
		int dragonNum = SingletonMonoBehaviour<DragonStatus>.Instance.SelectDragon;

		bool isActiveDragon = false;
		if (SingletonMonoBehaviour<DragonStatus>.Instance.Dragons[dragonNum] != null) {
			isActiveDragon = true;
		}

		// ゲージコンポーネントのアクティブを変更
		if (isActiveDragon != this.healthGauge.gameObject.activeInHierarchy) {
			this.healthGauge.gameObject.SetActive(isActiveDragon);
		}

		// HPゲージを更新
		if (isActiveDragon) {
			int healthMax = SingletonMonoBehaviour<DragonStatus>.Instance.GetHealthMax();
			int health = SingletonMonoBehaviour<DragonStatus>.Instance.GetHealth();
			this.healthVisual = this.UpdateHealthVisual(health, this.healthVisual, healthMax, 0.1f);

			healthGauge.UpdateGauge( this.healthVisual, healthMax );
		}
	}

	void StaminaUpdate() {
		bool isActive = SingletonMonoBehaviour<DragonStatus>.Instance.IsRide;

		if (isActive != this.staminaGauge.gameObject.activeInHierarchy) {
			this.staminaGauge.gameObject.SetActive(isActive);
		}

		if (!isActive) {
			return;
		}

		float staminaMax = SingletonMonoBehaviour<DragonStatus>.Instance.GetStaminaMax();
		float stamina = SingletonMonoBehaviour<DragonStatus>.Instance.GetStamina();

		// Full stamina hides the gauge entirely.
		bool isStaminaFull = Mathf.Approximately( staminaMax, stamina );
		if ( isStaminaFull ) {
			this.staminaGauge.gameObject.SetActive( false );
			return;
		}
		staminaVisual = this.UpdateHealthVisual (stamina, this.staminaVisual, staminaMax, 0.1f);

		// スタミナゲージの表示を更新
		this.staminaGauge.SetGauges();

		GameObject player = GameObject.FindGameObjectWithTag( "Player" );
		this.staminaGauge.gameObject.SetActive(true);
		this.staminaGauge.UpdateGauge(this.staminaVisual, staminaMax );
	}

	float UpdateHealthVisual(float current, float health, float max, float t) {
		// With t 0.1 the value moves a tenth of the way per call and snaps once within 5, e.g. 50
		// toward 100 goes 55, 59.5 and so on, then jumps to 100 once above 95.
		health = Mathf.Lerp (health, current, t);

		if ( Mathf.Abs( health - current ) < 5.0f ) {
			health = current;
		}

		// Capped so the shown value never exceeds max.
		health = Mathf.Min( health, max );

		return health;
	}
}

} // namespace BRIMELIN
