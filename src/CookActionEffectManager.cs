/*
 * Turns each timing judgment into one effect stage from 0 to 2 and pushes that stage to the dish,
 * wave and flower effects. A Miss drops two stages, a Nice drops one and an Excellent raises one,
 * and the result is clamped into the range. For example, at stage 2 a Nice gives 1 and then a Miss
 * gives 0 (−1 clamped). At stage 2 an Excellent stays at 2.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class CookActionEffectManager : MonoBehaviour
	{
		#region SerializeField

		[SerializeField]
		private EffectDishController dishEffect;
		[SerializeField]
		private EffectWaveController waveEffect;
		[SerializeField]
		private EffectFlowerController flowerEffect;

		#endregion

		#region Constants

		/// <summary>
		/// エフェクトの最小レイヤー。
		/// </summary>
		private static readonly int LayerMin = 0;
		/// <summary>
		/// エフェクトの最大レイヤー。
		/// </summary>
		private static readonly int LayerMax = 2;

		#endregion

		#region Fields

		/// <summary>
		/// 現在のレイヤー。
		/// </summary>
		private int currentLayer = 0;

		#endregion

		/// <summary>
		/// エフェクトの更新。
		/// </summary>
		/// <param name="evaluation">判定。</param>
		public void UpdateEffect( CookActionTimingEvaluator.Type evaluation )
		{
			// Any other evaluation value leaves the stage as it is, but the clamp and SetLayer
			// still run.
			switch( evaluation )
			{
				case CookActionTimingEvaluator.Type.Miss:
				{
					// 次のレイヤーへ移行する。
					this.currentLayer -= 2;
				}
				break;

				case CookActionTimingEvaluator.Type.Nice:
				{
					// 次のレイヤーへ移行する。
					this.currentLayer--;
				}
				break;

				case CookActionTimingEvaluator.Type.Excellent:
				{
					// 次のレイヤーへ移行する。
					this.currentLayer++;
				}
				break;
			}

			// 値を範囲に収める。
			this.currentLayer = Mathf.Clamp( this.currentLayer, LayerMin, LayerMax );
			
			// レイヤーに合わせて表示を変える。
			this.SetLayer();
		}
		
		/// <summary>
		/// レイヤーをエフェクトにセットする。
		/// </summary>
		private void SetLayer()
		{
			// All four effect calls receive the same stage on every update, even when the stage
			// did not change.
			this.dishEffect.SetLayer( this.currentLayer );
			this.waveEffect.SetWaveEffect( this.currentLayer );
			this.flowerEffect.SetFlowerEffect( this.currentLayer );
			this.flowerEffect.SetBudSprite( this.currentLayer );
		}
	}
}
