/*
 * A serializable base for effect layers, with a sort layer set in the inspector and an active flag
 * set at runtime.
 */
using UnityEngine;
namespace BRIMELIN
{
	[System.Serializable]
	public class CookActionEffectLayer
	{
		[SerializeField]
		private int sortLayer = 0;
		public int SortLayer {
			get {
				return this.sortLayer;
			}
		}
		/// <summary>
		/// Not serialized, so every layer starts inactive at runtime and only
		/// EffectDishController.SetLayer changes it.
		/// </summary>
		private bool isActive = false;
		public bool IsActive {
			get {
				return this.isActive;
			}
			set {
				this.isActive = value;
			}
		}
	}
}
