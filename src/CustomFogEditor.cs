/*
 * Exposes the scene's RenderSettings fog values as serialized fields on a camera object so they
 * can be edited and saved with the component, in edit mode as well. Reset and OnEnable copy the
 * live RenderSettings into the fields and look up GlobalFog and uSkyFogGradient on the same
 * GameObject when those are unset. OnValidate runs after each inspector edit and writes the fields
 * back into RenderSettings. Because enabling pulls the values before any edit pushes them, turning
 * the component on does not overwrite the scene's fog with its stored values.
 */
using UnityEngine;

using UnityStandardAssets.ImageEffects;
using usky;

namespace BRIMELIN {

	/// <summary>
	/// カスタムフォグ設定コンポーネント(Editor専用).
	/// </summary>
	/// <description>
	/// フォグの情報をIntActにエクスポートする機能がないため、
	/// なんとか別なやり方でやる機能.
	/// </description>
	[ExecuteInEditMode]
	[RequireComponent( typeof( Camera ) )]
	[RequireComponent( typeof( GlobalFog ) )]
	public class CustomFogEditor : MonoBehaviour {
		[Header( "[RenderSettings - Fog]" )]
		[SerializeField] private bool fogEnabled;
		[SerializeField] private Color fogColor;
		[SerializeField] private FogMode fogMode;
		[SerializeField] private float fogDensity;
		[Tooltip( "Only FogMode is 'Linear'" )]
		[SerializeField] private float fogStartDistance;
		[Tooltip( "Only FogMode is 'Linear'" )]
		[SerializeField] private float fogEndDistance;

		[Space( 4.0f )]
		[Header( "[RelatedComponents]" )]
		[SerializeField] private GlobalFog globalFog;
		[SerializeField] private uSkyFogGradient fogGradient;

		private void Reset() {
			ResetParameters();
		}

		private void OnEnable() {
			ResetParameters();
		}

		private void OnValidate() {
			ApplyParameters();
		}

		private void ResetParameters() {
			fogEnabled = RenderSettings.fog;
			fogColor = RenderSettings.fogColor;
			fogMode = RenderSettings.fogMode;
			fogDensity = RenderSettings.fogDensity;
			fogStartDistance = RenderSettings.fogStartDistance;
			fogEndDistance = RenderSettings.fogEndDistance;

			if ( globalFog == null ) {
				globalFog = GetComponent<GlobalFog>();
			}

			if ( fogGradient == null ) {
				fogGradient = GetComponent<uSkyFogGradient>();
			}
		}

		/// <summary>
		/// All six values are written each time, so changing one field also re-applies the others
		/// exactly as the component holds them.
		/// </summary>
		private void ApplyParameters() {
			RenderSettings.fog = fogEnabled;
			RenderSettings.fogColor = fogColor;
			RenderSettings.fogMode = fogMode;
			RenderSettings.fogDensity = fogDensity;
			RenderSettings.fogStartDistance = fogStartDistance;
			RenderSettings.fogEndDistance = fogEndDistance;
		}
	}
}
