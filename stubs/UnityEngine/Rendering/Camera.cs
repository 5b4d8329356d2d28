// Stand-in for the Unity engine (UnityEngine.Camera, CameraClearFlags, UnityEngine.Rendering.CommandBuffer and
// camera events): nothing is drawn; a camera keeps its values and projects points with a plain perspective.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera cam);

		static readonly List<Camera> live = new List<Camera>();

		/// <summary>Raised by Render() (the stand-in never renders on its own).</summary>
		public static CameraCallback onPreRender;
		public static CameraCallback onPostRender;

		/// <summary>The camera rendering right now (only inside Render()), else null.</summary>
		public static Camera current { get; private set; }

		readonly Dictionary<CameraEvent, List<CommandBuffer>> commandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public bool useOcclusionCulling = true;
		public RenderTexture targetTexture;
		/// <summary>Normalized viewport rectangle.</summary>
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		float? aspectOverride;

		static Camera()
		{
			PlayerLoopHooks.EngineReset += () =>
			{
				lock (live)
				{
					live.Clear();
				}
				onPreRender = null;
				onPostRender = null;
			};
		}

		public Camera()
		{
			lock (live)
			{
				live.Add(this);
			}
		}

		static List<Camera> Enabled()
		{
			var result = new List<Camera>();
			lock (live)
			{
				live.RemoveAll(c => c == null);
				foreach (var c in live)
				{
					if (c.isActiveAndEnabled)
					{
						result.Add(c);
					}
				}
			}
			result.Sort((a, b) => a.depth.CompareTo(b.depth));
			return result;
		}

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (var c in Enabled())
				{
					if (c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public static Camera[] allCameras { get { return Enabled().ToArray(); } }

		public float aspect
		{
			get
			{
				if (aspectOverride.HasValue)
				{
					return aspectOverride.Value;
				}
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { aspectOverride = value; }
		}

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		/// <summary>
		/// The mapping is always a perspective one with no lens shift or custom projection matrix,
		/// whereas Unity's camera maps orthographically when its orthographic flag is set.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = Mathf.Approximately(p.z, 0f) ? 1e-5f : p.z;
			float t = TanHalf;
			return new Vector3(0.5f + p.x / (z * t * aspect * 2f), 0.5f + p.y / (z * t * 2f), p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float t = TanHalf;
			var p = new Vector3((position.x - 0.5f) * 2f * position.z * t * aspect, (position.y - 0.5f) * 2f * position.z * t, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		/// <summary>Copies the camera values and the transform of another camera, as Unity does.</summary>
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			useOcclusionCulling = other.useOcclusionCulling;
			targetTexture = other.targetTexture;
			rect = other.rect;
			aspectOverride = other.aspectOverride;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}

		/// <summary>"Renders" the camera: raises onPreRender and onPostRender with current set to it, and sends
		/// OnPreRender/OnPostRender to the enabled scripts on the camera's object, as Unity does.</summary>
		public void Render()
		{
			Camera previous = current;
			current = this;
			try
			{
				onPreRender?.Invoke(this);
				this.SendRenderMessage("OnPreRender");
				onPostRender?.Invoke(this);
				this.SendRenderMessage("OnPostRender");
			}
			finally
			{
				current = previous;
			}
		}

		void SendRenderMessage(string name)
		{
			foreach (var behaviour in this.GetComponents<MonoBehaviour>())
			{
				var method = behaviour && behaviour.isActiveAndEnabled ? Messages.FindByName(behaviour.GetType(), name) : null;
				if (method != null && method.GetParameters().Length == 0)
				{
					Messages.Send(behaviour, method);
				}
			}
		}

		/// <summary>
		/// Buffers are only stored and Render never runs them, whereas Unity executes each attached
		/// buffer at its event while the camera renders.
		/// </summary>
		public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (!commandBuffers.TryGetValue(evt, out var list))
			{
				list = new List<CommandBuffer>();
				commandBuffers[evt] = list;
			}
			list.Add(buffer);
		}

		public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
		{
			if (commandBuffers.TryGetValue(evt, out var list))
			{
				list.Remove(buffer);
			}
		}

		public void RemoveAllCommandBuffers()
		{
			commandBuffers.Clear();
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum CameraEvent
	{
		BeforeDepthTexture,
		AfterDepthTexture,
		BeforeDepthNormalsTexture,
		AfterDepthNormalsTexture,
		BeforeGBuffer,
		AfterGBuffer,
		BeforeLighting,
		AfterLighting,
		BeforeFinalPass,
		AfterFinalPass,
		BeforeForwardOpaque,
		AfterForwardOpaque,
		BeforeImageEffectsOpaque,
		AfterImageEffectsOpaque,
		BeforeSkybox,
		AfterSkybox,
		BeforeForwardAlpha,
		AfterForwardAlpha,
		BeforeImageEffects,
		AfterImageEffects,
		AfterEverything
	}

	public enum BuiltinRenderTextureType
	{
		None = 0,
		CurrentActive = 1,
		CameraTarget = 2
	}

	/// <summary>Where a command draws to: a built-in target or a temporary texture id.</summary>
	public struct RenderTargetIdentifier
	{
		public BuiltinRenderTextureType type;
		public int nameID;

		public RenderTargetIdentifier(BuiltinRenderTextureType type) { this.type = type; nameID = -1; }
		public RenderTargetIdentifier(int nameID) { type = BuiltinRenderTextureType.None; this.nameID = nameID; }

		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
		public static implicit operator RenderTargetIdentifier(int nameID) { return new RenderTargetIdentifier(nameID); }
	}

	/// <summary>A list of rendering commands; the stand-in draws nothing, so the commands are dropped.</summary>
	public class CommandBuffer
	{
		public string name = "";

		public void Clear() { }
		public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { }
		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) { }
		public void ReleaseTemporaryRT(int nameID) { }
		public void DrawRenderer(Renderer renderer, Material material) { }
		public void DrawProcedural(Matrix4x4 matrix, Material material, int shaderPass, MeshTopology topology, int vertexCount, int instanceCount, MaterialPropertyBlock properties) { }
	}
}
