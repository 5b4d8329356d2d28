/*
 * The shadow presets the graphics options choose from: index 0 turns shadows off (no shadow
 * distance), 1 to 4 give rising shadow resolution and distance.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/Option/OverwriteQualitySettings")]
	public class OverwriteQualitySettings : ScriptableObject
	{
		[System.Serializable]
		public class ShadowSetting
		{
			public ShadowResolution resolution;
			public float distance;
		}

		/// <summary>
		/// Serialized, so an asset's own presets replace this array, which only seeds newly made
		/// assets.
		/// </summary>
		[SerializeField]
		private ShadowSetting[] shadowSettings = new ShadowSetting[]
		{
			new ShadowSetting { resolution = (ShadowResolution)0, distance = 0.0f },
			new ShadowSetting { resolution = (ShadowResolution)0, distance = 20.0f },
			new ShadowSetting { resolution = (ShadowResolution)1, distance = 40.0f },
			new ShadowSetting { resolution = (ShadowResolution)2, distance = 70.0f },
			new ShadowSetting { resolution = (ShadowResolution)3, distance = 100.0f },
		};

		public void ApplyShadow(int index)
		{
			if (this.shadowSettings == null || this.shadowSettings.Length == 0)
			{
				return;
			}
			// The index is clamped to the array: with the five presets, 7 picks the last and -2
			// the first. A null or empty array leaves QualitySettings as it was.
			ShadowSetting setting = this.shadowSettings[Mathf.Clamp(index, 0, this.shadowSettings.Length - 1)];
			QualitySettings.shadowResolution = setting.resolution;
			QualitySettings.shadowDistance = setting.distance;
		}
	}
}
