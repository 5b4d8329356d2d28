/*
 * Draws the dragon's stamina as a row of balloon gauges placed over the selected dragon on screen.
 * The dragon's phase picks a StaminaGaugeInfo, which sets how many gauges stamina is split into,
 * their colors and their offsets. The wing growth stage picks a StaminaBalloon, which sets the
 * sprites, fill range and icon position. DragonGaugeController calls SetGauges to apply the
 * sprites, then UpdateGauge to set fill, visibility, color, icon and position.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace BRIMELIN {
	public class DragonStaminaGauge : MonoBehaviour {
		[Serializable]
		public class StaminaBalloon {
			public Sprite baloonSprite;
			public Sprite flameSprite;
			/// <summary>
			/// A gauge's progress from 0 to 1 is mapped onto fillAmountMin to fillAmountMax.
			/// </summary>
			public float fillAmountMin;
			public float fillAmountMax = 1.0f;

			/// <summary>
			/// Local position given to the icon for this balloon.
			/// </summary>
			public Vector3 iconPos = Vector3.zero;
		}
		[Serializable]
		public class StaminaGaugeInfo {
			public DragonStatus.DragonPhase phase;
			public Color[] gaugesColor;
			/// <summary>
			/// Added to the world point near the dragon before it is projected to the screen.
			/// </summary>
			public Vector3 offset3D = Vector3.zero;
			/// <summary>
			/// Added to the screen point after projection.
			/// </summary>
			public Vector2 offset2D = Vector2.zero;
		}

		[SerializeField]
		private Image icon = null;
		[SerializeField]
		private Sprite iconDefault = null;
		[SerializeField]
		private Sprite iconWarning = null;

		[SerializeField]
		private Image flame = null;
		[SerializeField]
		private Image flameBack = null;

		[SerializeField]
		private Image[] gauges = null;

		[SerializeField]
		private StaminaBalloon[] balloons = null;

		[SerializeField]
		private StaminaGaugeInfo[] gaugesInfo = null;

		[SerializeField]
		private Color gaugeWarningColor = Color.red;

		/// <summary>
		/// Horizontal distance ahead of the dragon, along its body-to-head direction, where the
		/// gauge is anchored.
		/// </summary>
		[SerializeField]
		private float lenXZ = 1.0f;

		// アイコン、風船の背景スプライト決定
		public void SetGauges() {
			var gaugeInfo = this.GetGaugeInfo();
			var balloonInfo = this.GetBalloonInfo();

			for (int i = 0; i < this.gauges.Length; i++) {
				this.gauges[i].sprite = balloonInfo.baloonSprite;
			}

			this.flame.sprite = balloonInfo.flameSprite;
			this.flameBack.sprite = balloonInfo.baloonSprite;

			this.icon.rectTransform.localPosition = balloonInfo.iconPos;
		}

		//　ゲージの更新を行う
		public void UpdateGauge(float staminaCurrent, float staminaMax) {
			var gaugeInfo = this.GetGaugeInfo();
			int staminaMaxCount = gaugeInfo.gaugesColor.Length;	//　ゲージの本数
			// Example: max 300 split across 3 colors makes each gauge 100. Current 250 gives 2.5,
			// so gauges 0 and 1 are full, gauge 2 is half and any later gauge is hidden.
			float gaugeCount = staminaCurrent / (staminaMax / staminaMaxCount);
			int fullGaugeNum = Mathf.FloorToInt(gaugeCount);	//　満ゲージの本数を割り出す
			float gaugeAmount = gaugeCount - fullGaugeNum;	//　現在溜めてるゲージの量を出す

			for (int i = 0; i < this.gauges.Length; i++) {
				//　足りない分のゲージは表示しない
				if (i > fullGaugeNum) {
					this.gauges[i].gameObject.SetActive(false);
					continue;
				}

				// 表示することができるゲージ群
				float t = i != fullGaugeNum ? 1 : gaugeAmount;

				AdjustGauge(gauges[i], t);
				gauges[i].gameObject.SetActive(true);
			}

			bool isWarning = this.IsWarning (staminaCurrent);
			this.SetGaugeColor (fullGaugeNum, isWarning);	//　ゲージの色を設定
			this.SetIcon (isWarning);

			SetGaugePos(gaugeInfo.offset2D, gaugeInfo.offset3D);
		}

		//　ドラゴンのスクリーン座標にゲージを合わせる
		public void SetGaugePos(Vector2 v2Offset, Vector3 v3Offset) {
			int selectDragon = SingletonMonoBehaviour<DragonStatus>.Instance.SelectDragon;
			GameObject dragonObject = SingletonMonoBehaviour<DragonStatus>.Instance.Dragons[ selectDragon ];
			var headTop = dragonObject.GetComponentInChildren<HeadTop>();
			Vector3 forwardV3 = headTop.transform.position - dragonObject.transform.position;
			forwardV3 = new Vector3(forwardV3.x, 0, forwardV3.z);

			//　空中戦のドラゴンから見たワールド座標を求める
			var airBattleDragonPosition = dragonObject.transform.position + forwardV3.normalized * this.lenXZ + v3Offset;

			//　ドラゴンのスクリーン座標～
			var scrPos = RectTransformUtility.WorldToScreenPoint (Camera.main, airBattleDragonPosition);
			transform.position = scrPos + v2Offset;
		}

		private StaminaGaugeInfo GetGaugeInfo() {
			var phase = SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase;
			foreach ( var info in this.gaugesInfo ) {
				if ( info.phase != phase ) {
					continue;
				}
				return info;
			}
			// Returns null when no entry matches the current phase.
			return null;
		}

		private bool IsWarning( float current ) {
			var needStamina = SingletonMonoBehaviour<DragonStatus>.Instance.GetFlyNeedStamina();
			// Warning applies when stamina is below what flying needs.
			return current < needStamina;
		}

		//　アイコンスプライトの切り替え
		private void SetIcon( bool isWarning ) {
			this.icon.sprite = isWarning ? this.iconWarning : this.iconDefault;
		}

		private void AdjustGauge(Image gauge, float t) {
			var balloon = this.GetBalloonInfo();
			float fillAmountMin = balloon.fillAmountMin;
			float fillAmountMax = balloon.fillAmountMax;
			gauge.fillAmount = Mathf.Lerp(fillAmountMin, fillAmountMax, t);
		}

		private StaminaBalloon GetBalloonInfo() {
			int stage = SingletonMonoBehaviour<DragonStatus>.Instance.GetWingGrowStage();
			// The growth stage is used directly as an index into balloons.
			return this.balloons[stage];
		}

		// 色を切り替える。
		void SetGaugeColor(int currentGauge, bool isWarning) {
			var gaugeInfo = this.GetGaugeInfo();
			// In warning, only the first gauge is recolored and the loop is skipped, so other
			// gauges keep whatever color they last had.
			if ( isWarning ) {
				// ゲージの枯渇の設定
				this.gauges[0].color = this.gaugeWarningColor;
				return;
			}

			for (int i = 0; i < gaugeInfo.gaugesColor.Length; i++) {
				// Gauges past currentGauge are hidden, so only those up to it are colored.
				if ( i > currentGauge ) {
					continue;
				}
				this.gauges[i].color = gaugeInfo.gaugesColor[i];
			}
		}
	}
} // namespace BRIMELIN
