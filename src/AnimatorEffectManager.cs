/*
 * Plays animator effects by key on child AnimatorEffectController layers collected in Start, so
 * Play does nothing before Start or when there are no layers. Each call goes to the first layer
 * not playing on animator layer 0; if all are busy, the first layer is restarted.
 */
using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// Animatorのエフェクト用。
	/// </summary>
	public class AnimatorEffectManager : MonoBehaviour
	{
		/// <summary>
		/// 再生用のレイヤー。
		/// </summary>
		private AnimatorEffectController[] layers;
		
		/// <summary>
		/// 再生開始。
		/// </summary>
		public void Play( string key )
		{
			AnimatorEffectController target = this.GetController();
			if( target == null )
			{
				return;
			}
			target.PlayEffect( key );
		}
		
		/// <summary>
		/// 初期化。
		/// </summary>
		private void Start()
		{
			// GetComponentsInChildren also finds a controller on this GameObject itself, and by
			// default it skips inactive children, so only controllers active at Start can be used.
			this.layers = this.GetComponentsInChildren<AnimatorEffectController>();
		}
		
		/// <summary>
		/// 再生用のコントローラー取得。
		/// @return 空いてるコントローラー。なければ先頭のもの。レイヤーがなければnull。
		/// </summary>
		private AnimatorEffectController GetController()
		{
			if( this.layers == null || this.layers.Length == 0 )
			{
				return null;
			}
			
			// Layers are tried in hierarchy order, so earlier children are preferred whenever
			// several are free.
			foreach( AnimatorEffectController layer in this.layers )
			{
				if( ! layer.IsPlaying( 0 ) )
				{
					return layer;
				}
			}
			
			return this.layers[0];
		}
	}
}
