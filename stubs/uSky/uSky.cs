// Stand-in for the uSky Pro sky asset (global uSkyPro and namespace usky): components keep the sky, light and
// fog settings they are given; the singletons register themselves while enabled. Nothing is drawn.
using UnityEngine;

/// <summary>The uSky components that publish themselves as <c>instance</c> while enabled.</summary>
public abstract class uSkySingleton<T> : MonoBehaviour where T : uSkySingleton<T>
{
	public static T instance { get; private set; }

	void OnEnable()
	{
		instance = (T)this;
	}

	void OnDisable()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}

public class uSkyPro : uSkySingleton<uSkyPro>
{
	public float Exposure = 1f;
	public float MieScattering = 1f;
	public float SunAnisotropyFactor = 0.76f;
	public float SunSize = 1f;
	public float StarIntensity = 1f;
	public float OuterSpaceIntensity = 0.25f;
	public float MoonSize = 1f;
	public float GroundOffset;
}

namespace usky
{
	public class uSkyTimeline : uSkySingleton<uSkyTimeline>
	{
		// Hour of the day, 0 to 24.
		public float Timeline = 12f;
		public float SunDirection;
	}

	public class uSkySun : uSkySingleton<uSkySun>
	{
		public Light SunLight
		{
			get { return GetComponent<Light>(); }
		}
	}

	public class uSkyMoon : uSkySingleton<uSkyMoon>
	{
		public Light MoonLight
		{
			get { return GetComponent<Light>(); }
		}
	}

	[System.Serializable]
	public class AmbientGradientSettings
	{
		public Gradient SkyColor = new Gradient();
		public Gradient EquatorColor = new Gradient();
		public Gradient GroundColor = new Gradient();
	}

	public class uSkyLighting : MonoBehaviour
	{
		public float SunIntensity = 1f;
		public float MoonIntensity = 0.2f;
		public Gradient LightColor = new Gradient();
		public AmbientGradientSettings Ambient = new AmbientGradientSettings();
		// Colours being blended towards, by lerpTime (0 to 1); null when none.
		public Gradient nextLightColor;
		public Gradient nextSkyColor;
		public Gradient nextEquatorColor;
		public Gradient nextGroundColor;
		public float lerpTime;
	}

	public class uSkyFogGradient : MonoBehaviour
	{
		public Gradient FogColor = new Gradient();
		public Gradient nextFogColor;
		public float lerpTime;
	}

	public class uSkyClouds2D : MonoBehaviour
	{
		public MaterialPropertyBlock Properties;
	}

	public class uSkyLightShafts : MonoBehaviour
	{
		public float BloomThreshold = 0.5f;
		public float OcclusionMaskDarkness = 0.75f;
	}
}

namespace usky.Internal
{
	public static class uSkyInternal
	{
		public static bool TimelineStateDirty;

		public static void MarkTimelineStateDirty()
		{
			TimelineStateDirty = true;
		}
	}
}
