// Stand-in for the Unity Standard Assets image effects (UnityStandardAssets.ImageEffects.Blur, GlobalFog) and
// cinematic depth of field (UnityStandardAssets.CinematicEffects.DepthOfField): values kept, nothing drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Blur : MonoBehaviour
	{
		public int iterations = 3;
		public float blurSpread = 0.6f;
	}

	public class GlobalFog : MonoBehaviour
	{
		public bool distanceFog = true;
		public bool heightFog = true;
		public float height = 1f;
		public float heightDensity = 2f;
		public float startDistance;
	}
}

namespace UnityStandardAssets.CinematicEffects
{
	public class DepthOfField : MonoBehaviour
	{
		public class FocusSettings
		{
			public Transform transform;
			public float focusPlane = 0.225f;
			public float range = 0.25f;
		}

		public FocusSettings focus = new FocusSettings();
	}
}
