/*
 * Shows dish images for the current effect stage. In Start, every element is moved to its MoveFrom
 * position and deactivated. SetLayer then shows each layer whose SortLayer is at or below the
 * stage and hides the rest. It acts only on layers whose IsActive flag changes, and each change
 * moves their elements in or out and restarts their swing.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class EffectDishController : MonoBehaviour
	{
		#region SerializeField
		
		/// <summary>
		/// Configured in the inspector; each layer carries its own SortLayer and elements.
		/// </summary>
		[SerializeField]
		private DishLayer[] layers;
		
		#endregion

		#region Public methods

		/// <summary>
		/// 表示をレイヤーに合わせる。
		/// </summary>
		/// <param name="sortLayer">表示レイヤー。</param>
		public void SetLayer( int sortLayer )
		{
			// For example, with SortLayers 0, 1 and 2 at stage 1, layers 0 and 1 are shown and
			// layer 2 is hidden.
			foreach( DishLayer data in this.layers )
			{
				bool isActive = data.IsActive;
				// Layers already in the wanted state are skipped, so repeated calls with the same
				// stage start no new tweens.
				bool showDish = data.SortLayer <= sortLayer;
				
				if( isActive )
				{	// 表示中。
					if( showDish )
					{	// もう出てるし続けて表示。
						continue;
					}
					else
					{	// 表示段階が変わったから隠す。
						data.IsActive = false;
						// Hiding also restarts the swing, because Rotate ignores isShow.
						this.Rotate( data, false );
						this.Move( data, false );
					}
				}
				else
				{	// 非表示中。
					if( ! showDish )
					{	// まだ隠す対象でない。
						continue;
					}
					else
					{	// 表示段階が変わったから見せる。
						data.IsActive = true;
						this.Rotate( data, true );
						this.Move( data, true );
					}
				}
			}
		}

		#endregion

		#region Private method

		/// <summary>
		/// レイヤーの画像を回転させる動き。
		/// </summary>
		/// <param name="layer">レイヤー構造情報。</param>
		/// <param name="isShow">表示する場合に true。それ以外の場合は false。</param>
		private void Rotate( DishLayer layer, bool isShow )
		{
			// Inactive elements are activated first, since Initialize deactivated them all.
			EffectDishElement[] list = layer.elements;
			foreach( EffectDishElement element in list )
			{
				if( ! element.gameObject.activeInHierarchy )
				{
					element.gameObject.SetActive( true );
				}

				element.Rotate();
			}
		}
		
		/// <summary>
		/// レイヤーの画像に移動をさせる動き。
		/// </summary>
		/// <param name="layer">レイヤー構造情報。</param>
		/// <param name="isShow">表示する場合に true。それ以外の場合は false。</param>
		private void Move( DishLayer layer, bool isShow )
		{
			// Elements head to MoveTo when shown and back to MoveFrom when hidden.
			EffectDishElement[] list = layer.elements;
			foreach( EffectDishElement element in list )
			{
				if( ! element.gameObject.activeInHierarchy )
				{
					element.gameObject.SetActive( true );
				}
				
				element.Move( isShow );
			}
		}

		/// <summary>
		/// 初期化。
		/// </summary>
		private void Initialize()
		{
			// Runs in Start, before any stage change can show a layer.
			foreach( DishLayer layer in this.layers )
			{
				EffectDishElement[] list = layer.elements;
				foreach( EffectDishElement element in list )
				{
					element.InitPosition( element.MoveFrom );
					element.gameObject.SetActive( false );
				}
			}
		}

		#endregion
		
		#region MonoBehaviour method
		
		/// <summary>
		/// Unity の Start.
		/// </summary>
		private void Start()
		{
			this.Initialize();
		}

		#endregion

		/// <summary>
		/// Pairs a sort layer with the dish elements it shows.
		/// </summary>
		[System.Serializable]
		public class DishLayer : CookActionEffectLayer
		{
			public EffectDishElement[] elements;
		}
	}
}
