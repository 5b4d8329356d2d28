// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture, Sprite, Mesh, Font, TextAnchor,
// FilterMode, MeshTopology): blank placeholders that keep their sizes and data; no pixels.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum MeshTopology
	{
		Triangles = 0,
		Quads = 2,
		Lines = 3,
		LineStrip = 4,
		Points = 5
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class Texture : Object
	{
		protected int m_Width = 64;
		protected int m_Height = 64;

		protected Texture() { }

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		Texture2D() { }

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}

	public class RenderTexture : Texture
	{
		RenderTexture() { }

		/// <summary>
		/// The depth argument is dropped, whereas Unity's RenderTexture keeps it as its depth
		/// property.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
		}
	}

	public sealed class Sprite : Object
	{
		Sprite() { texture = new Texture2D(64, 64); rect = new Rect(0f, 0f, 64f, 64f); }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>A sprite over part of a texture (the pivot is not kept).</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];
		Vector3[] normalArray = new Vector3[0];
		int[] triangleArray = new int[0];
		readonly Dictionary<int, Vector3[]> uvChannels = new Dictionary<int, Vector3[]>();

		public Mesh() { }

		public int vertexCount { get { return vertexArray.Length; } }

		/// <summary>The getters return copies, as Unity's do.</summary>
		public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Vector3[] normals { get { return (Vector3[])normalArray.Clone(); } set { normalArray = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		/// <summary>
		/// Indices are stored unchecked, whereas Unity rejects a triangle list that refers to
		/// vertices at or beyond vertexCount and logs an error.
		/// </summary>
		public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = value != null ? (int[])value.Clone() : new int[0]; } }

		public Vector2[] uv3 { get { return GetUV2(2); } set { SetUV2(2, value); } }
		public Vector2[] uv4 { get { return GetUV2(3); } set { SetUV2(3, value); } }

		public void SetUVs(int channel, List<Vector3> uvs)
		{
			if (uvs == null)
			{
				uvChannels.Remove(channel);
			}
			else
			{
				uvChannels[channel] = uvs.ToArray();
			}
		}

		Vector2[] GetUV2(int channel)
		{
			if (!uvChannels.TryGetValue(channel, out var uvs))
			{
				return new Vector2[0];
			}
			var result = new Vector2[uvs.Length];
			for (int i = 0; i < uvs.Length; i++)
			{
				result[i] = new Vector2(uvs[i].x, uvs[i].y);
			}
			return result;
		}

		void SetUV2(int channel, Vector2[] uvs)
		{
			if (uvs == null)
			{
				uvChannels.Remove(channel);
				return;
			}
			var stored = new Vector3[uvs.Length];
			for (int i = 0; i < uvs.Length; i++)
			{
				stored[i] = new Vector3(uvs[i].x, uvs[i].y, 0f);
			}
			uvChannels[channel] = stored;
		}

		/// <summary>Sends the data to the GPU; the stand-in keeps it readable either way.</summary>
		public void UploadMeshData(bool markNoLongerReadable) { }
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
