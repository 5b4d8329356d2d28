// Stand-in for the Unity engine (UnityEngine.Renderer family incl. ParticleSystemRenderer, MeshFilter, Light, ShadowCastingMode): values only,
// nothing is drawn. Bounds come from the transform; `material` makes the renderer's own copy as in Unity.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material shared;
		// A copy made by Instantiate makes its own material instance and has no property block, as in Unity.
		[System.NonSerialized] bool ownsMaterial;
		[System.NonSerialized] MaterialPropertyBlock block;

		public bool enabled { get; set; } = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool receiveShadows = true;

		/// <summary>Enabled and in an active hierarchy (no camera culling is modelled).</summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		/// <summary>An axis-aligned box at the transform's position, sized by its world scale.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public Material sharedMaterial
		{
			get { return shared; }
			set { shared = value; ownsMaterial = false; }
		}

		/// <summary>The renderer's own copy of its material, made on first use (a blank one when it had none).</summary>
		public Material material
		{
			get
			{
				if (!ownsMaterial || shared == null)
				{
					shared = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material(Shader.Find("Standard"));
					ownsMaterial = true;
				}
				return shared;
			}
			set { shared = value; ownsMaterial = true; }
		}

		/// <summary>Copies the renderer's property block into <paramref name="properties"/> (empty when none was set).</summary>
		public void GetPropertyBlock(MaterialPropertyBlock properties)
		{
			properties.Clear();
			if (block != null)
			{
				properties.CopyFrom(block);
			}
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null)
			{
				block = null;
				return;
			}
			block = new MaterialPropertyBlock();
			block.CopyFrom(properties);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth = 1f;

		/// <summary>Drops the trail's points; the stand-in keeps none.</summary>
		public void Clear() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public enum LightShadows
	{
		None,
		Hard,
		Soft
	}

	public sealed class Light : Behaviour
	{
		public LightShadows shadows = LightShadows.None;
		public float shadowStrength = 1f;
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off,
		On,
		TwoSided,
		ShadowsOnly
	}
}
