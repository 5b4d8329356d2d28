// Stand-in for the Unity engine (UnityEngine.QualitySettings, RenderSettings and their enums, Gizmos, Terrain,
// TerrainData, WindZone, CullingGroup, CullingGroupEvent, BoundingSphere): plain values; nothing is drawn.
// A CullingGroup reports each of its spheres as visible, with its distance band, at the end of the frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ShadowResolution
	{
		Low,
		Medium,
		High,
		VeryHigh
	}

	public enum AnisotropicFiltering
	{
		Disable,
		Enable,
		ForceEnable
	}

	public enum ColorSpace
	{
		Uninitialized = -1,
		Gamma = 0,
		Linear = 1
	}

	public enum BlendWeights
	{
		OneBone = 1,
		TwoBones = 2,
		FourBones = 4
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	/// <summary>Plain static values (back to the defaults on EngineHost.Reset); changing the level does not apply presets.</summary>
	public static class QualitySettings
	{
		static int level;

		static QualitySettings()
		{
			Defaults();
			PlayerLoopHooks.EngineReset += Defaults;
		}

		static void Defaults()
		{
			level = 3;
			vSyncCount = 1;
			antiAliasing = 0;
			masterTextureLimit = 0;
			shadowDistance = 150f;
			lodBias = 1f;
			softParticles = false;
			softVegetation = true;
			shadowResolution = ShadowResolution.Medium;
			anisotropicFiltering = AnisotropicFiltering.Enable;
			asyncUploadBufferSize = 4;
			asyncUploadTimeSlice = 2;
			billboardsFaceCameraPosition = true;
			blendWeights = BlendWeights.TwoBones;
			maximumLODLevel = 0;
			particleRaycastBudget = 256;
			pixelLightCount = 2;
			realtimeReflectionProbes = true;
			shadowCascade2Split = 1f / 3f;
			shadowCascade4Split = new Vector3(0.067f, 0.2f, 0.467f);
			shadowCascades = 4;
			shadowNearPlaneOffset = 3f;
		}

		/// <summary>
		/// Unity fills this list from the project's quality settings; this stub always returns the
		/// same six names, as a new array on each call.
		/// </summary>
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		/// <summary>
		/// Unity switches every quality value to the chosen level's settings and uses
		/// applyExpensiveChanges; this stub ignores that argument and stores only the index,
		/// clamped to 0..5.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }

		public static int vSyncCount;
		public static int antiAliasing;
		public static int masterTextureLimit;
		public static float shadowDistance;
		public static float lodBias;
		public static bool softParticles;
		public static bool softVegetation;
		public static ShadowResolution shadowResolution;
		public static AnisotropicFiltering anisotropicFiltering;
		public static int asyncUploadBufferSize;
		public static int asyncUploadTimeSlice;
		public static bool billboardsFaceCameraPosition;
		public static BlendWeights blendWeights;
		/// <summary>
		/// Unity reports the project's color space setting; this stub always answers Gamma.
		/// </summary>
		public static ColorSpace desiredColorSpace { get { return ColorSpace.Gamma; } }
		public static int maximumLODLevel;
		public static int particleRaycastBudget;
		public static int pixelLightCount;
		public static bool realtimeReflectionProbes;
		public static float shadowCascade2Split;
		public static Vector3 shadowCascade4Split;
		public static int shadowCascades;
		public static float shadowNearPlaneOffset;
	}

	/// <summary>Plain static values, back to the defaults on EngineHost.Reset.</summary>
	public static class RenderSettings
	{
		static RenderSettings()
		{
			Defaults();
			PlayerLoopHooks.EngineReset += Defaults;
		}

		static void Defaults()
		{
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogMode = FogMode.ExponentialSquared;
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			ambientLight = ambientEquatorColor = ambientGroundColor = new Color(0.2f, 0.2f, 0.2f, 1f);
		}

		public static bool fog;
		public static Color fogColor;
		public static FogMode fogMode;
		public static float fogDensity;
		public static float fogStartDistance;
		public static float fogEndDistance;
		public static Color ambientLight;
		public static Color ambientEquatorColor;
		public static Color ambientGroundColor;
	}

	/// <summary>Editor drawing aids: the values are kept, nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		static Gizmos()
		{
			PlayerLoopHooks.EngineReset += () => { color = Color.white; matrix = Matrix4x4.identity; };
		}

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
	}

	public sealed class TerrainData : Object
	{
		public float wavingGrassStrength = 0.5f;
		public float wavingGrassSpeed = 0.5f;
		public float wavingGrassAmount = 0.5f;
	}

	public sealed class Terrain : Behaviour
	{
		static readonly List<Terrain> live = new List<Terrain>();

		public TerrainData terrainData;

		static Terrain()
		{
			PlayerLoopHooks.EngineReset += () => { lock (live) { live.Clear(); } };
		}

		public Terrain()
		{
			lock (live)
			{
				live.Add(this);
			}
		}

		/// <summary>The first enabled terrain in an active hierarchy.</summary>
		public static Terrain activeTerrain
		{
			get
			{
				lock (live)
				{
					live.RemoveAll(t => t == null);
					return live.Find(t => t.isActiveAndEnabled);
				}
			}
		}
	}

	public sealed class WindZone : Component
	{
		public float windMain = 1f;
		public float windTurbulence = 1f;
		public float windPulseMagnitude = 0.5f;
		public float windPulseFrequency = 0.01f;
	}

	public struct BoundingSphere
	{
		public Vector3 position;
		public float radius;
	}

	public struct CullingGroupEvent
	{
		internal bool visible;
		internal int distanceBand;

		public bool isVisible { get { return visible; } }
		public int currentDistance { get { return distanceBand; } }
	}

	/// <summary>
	/// Reports state changes of its bounding spheres at the end of each frame. Every sphere counts as visible
	/// (no frustum is modelled); its distance band is the index of the first bounding distance it lies within,
	/// measured from the reference point to the sphere's surface (the number of distances when beyond them all).
	/// </summary>
	public class CullingGroup : System.IDisposable
	{
		public delegate void StateChanged(CullingGroupEvent sphere);

		static readonly List<CullingGroup> live = new List<CullingGroup>();

		static CullingGroup()
		{
			PlayerLoopHooks.EndOfFrame += ReportAll;
			PlayerLoopHooks.EngineReset += () => { lock (live) { live.Clear(); } };
		}

		public StateChanged onStateChanged;
		/// <summary>
		/// Unity culls the spheres against this camera's view; this stub never reads it.
		/// </summary>
		public Camera targetCamera;

		BoundingSphere[] spheres;
		int sphereCount;
		float[] distances = new float[0];
		Transform referenceTransform;
		Vector3 referencePoint;
		readonly Dictionary<int, int> reportedBand = new Dictionary<int, int>();

		public CullingGroup()
		{
			lock (live)
			{
				live.Add(this);
			}
		}

		public void Dispose()
		{
			lock (live)
			{
				live.Remove(this);
			}
			onStateChanged = null;
		}

		public void SetBoundingSpheres(BoundingSphere[] array) { spheres = array; }
		public void SetBoundingSphereCount(int count) { sphereCount = count; }
		public void SetBoundingDistances(float[] distances) { this.distances = distances != null ? (float[])distances.Clone() : new float[0]; }
		public void SetDistanceReferencePoint(Vector3 point) { referenceTransform = null; referencePoint = point; }
		public void SetDistanceReferencePoint(Transform transform) { referenceTransform = transform; }

		static void ReportAll()
		{
			CullingGroup[] groups;
			lock (live)
			{
				groups = live.ToArray();
			}
			foreach (var group in groups)
			{
				group.Report();
			}
		}

		void Report()
		{
			if (spheres == null || onStateChanged == null)
			{
				return;
			}
			Vector3 reference = referenceTransform != null ? referenceTransform.position : referencePoint;
			int count = Mathf.Min(sphereCount, spheres.Length);
			for (int i = 0; i < count; i++)
			{
				float distance = Mathf.Max(0f, Vector3.Distance(reference, spheres[i].position) - spheres[i].radius);
				int band = distances.Length;
				for (int d = 0; d < distances.Length; d++)
				{
					if (distance < distances[d])
					{
						band = d;
						break;
					}
				}
				if (reportedBand.TryGetValue(i, out int previous) && previous == band)
				{
					continue;
				}
				reportedBand[i] = band;
				// Unity's CullingGroupEvent also carries the sphere's index and its previous
				// visibility and distance; this event carries only the current visibility and
				// band, so a listener cannot tell which sphere changed.
				onStateChanged?.Invoke(new CullingGroupEvent { visible = true, distanceBand = band });
			}
		}
	}
}
