// Stand-in for the Unity engine (UnityEngine.Material, MaterialPropertyBlock, Shader, ComputeShader, ComputeBuffer,
// Graphics, UnityEngine.Rendering.BlendMode/RenderQueue): values kept by name and by property id; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Property values keyed by Shader.PropertyToID (shared by Material, MaterialPropertyBlock and the globals).</summary>
	internal sealed class ShaderValues
	{
		readonly Dictionary<int, object> values = new Dictionary<int, object>();

		public void Set(int id, object value) { lock (values) { values[id] = value; } }
		public T Get<T>(int id) { lock (values) { return values.TryGetValue(id, out var v) && v is T t ? t : default(T); } }
		public void Clear() { lock (values) { values.Clear(); } }
		public void CopyFrom(ShaderValues other)
		{
			lock (other.values)
			{
				foreach (var pair in other.values)
				{
					Set(pair.Key, pair.Value);
				}
			}
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly ShaderValues globals = new ShaderValues();

		/// <summary>Ids stay (the game keeps them in static fields); global values are cleared on EngineHost.Reset.</summary>
		static Shader()
		{
			PlayerLoopHooks.EngineReset += globals.Clear;
		}

		/// <summary>The same id for the same name, for the whole run.</summary>
		public static int PropertyToID(string name)
		{
			lock (ids)
			{
				if (!ids.TryGetValue(name, out int id))
				{
					id = ids.Count + 1;
					ids[name] = id;
				}
				return id;
			}
		}

		/// <summary>A placeholder shader with that name (one per name).</summary>
		public static Shader Find(string name)
		{
			lock (found)
			{
				// Any name yields a shader here, made once and then reused, whereas Unity's
				// Shader.Find gives null for a name it does not know.
				if (!found.TryGetValue(name, out Shader shader) || shader == null)
				{
					shader = new Shader { name = name };
					found[name] = shader;
				}
				return shader;
			}
		}

		public static void SetGlobalFloat(int nameID, float value) { globals.Set(nameID, value); }
		public static void SetGlobalFloat(string name, float value) { globals.Set(PropertyToID(name), value); }
		public static void SetGlobalVector(int nameID, Vector4 value) { globals.Set(nameID, value); }
		public static void SetGlobalVector(string name, Vector4 value) { globals.Set(PropertyToID(name), value); }
		public static void SetGlobalTexture(int nameID, Texture value) { globals.Set(nameID, value); }
		public static void SetGlobalTexture(string name, Texture value) { globals.Set(PropertyToID(name), value); }
		public static void SetGlobalBuffer(string name, ComputeBuffer value) { globals.Set(PropertyToID(name), value); }
		public static float GetGlobalFloat(string name) { return globals.Get<float>(PropertyToID(name)); }
		public static float GetGlobalFloat(int nameID) { return globals.Get<float>(nameID); }
		public static Vector4 GetGlobalVector(string name) { return globals.Get<Vector4>(PropertyToID(name)); }
		public static Vector4 GetGlobalVector(int nameID) { return globals.Get<Vector4>(nameID); }
		public static Texture GetGlobalTexture(string name) { return globals.Get<Texture>(PropertyToID(name)); }
		public static Texture GetGlobalTexture(int nameID) { return globals.Get<Texture>(nameID); }
	}

	public class Material : Object
	{
		readonly ShaderValues values = new ShaderValues();
		readonly HashSet<string> keywords = new HashSet<string>();
		readonly Dictionary<string, string> tags = new Dictionary<string, string>();
		int queue = -1;

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			values.CopyFrom(source.values);
			keywords.UnionWith(source.keywords);
			foreach (var pair in source.tags)
			{
				tags[pair.Key] = pair.Value;
			}
			queue = source.queue;
		}

		/// <summary>The queue set on the material, else Geometry.</summary>
		public int renderQueue
		{
			// Unity falls back to the queue the shader declares, so a transparent shader reports
			// 3000 there, whereas here every material without its own queue reports Geometry
			// (2000).
			get { return queue >= 0 ? queue : (int)Rendering.RenderQueue.Geometry; }
			set { queue = value; }
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetFloat(string name, float value) { values.Set(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { values.Set(nameID, value); }
		public float GetFloat(string name) { return values.Get<float>(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return values.Get<float>(nameID); }
		/// <summary>Ints are kept as floats, as in Unity.</summary>
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
		public void SetColor(string name, Color value) { values.Set(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { values.Set(nameID, value); }
		public Color GetColor(string name) { return values.Get<Color>(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return values.Get<Color>(nameID); }
		public void SetTexture(string name, Texture value) { values.Set(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { values.Set(nameID, value); }
		public Texture GetTexture(string name) { return values.Get<Texture>(Shader.PropertyToID(name)); }
		public Texture GetTexture(int nameID) { return values.Get<Texture>(nameID); }

		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

		public void SetOverrideTag(string tag, string val) { tags[tag] = val; }

		/// <summary>Activates a pass for drawing; the stand-in draws nothing and reports success.</summary>
		public bool SetPass(int pass) { return true; }
	}

	public sealed class MaterialPropertyBlock
	{
		readonly ShaderValues values = new ShaderValues();

		public void Clear() { values.Clear(); }
		internal void CopyFrom(MaterialPropertyBlock other) { values.CopyFrom(other.values); }

		public void SetFloat(string name, float value) { values.Set(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { values.Set(nameID, value); }
		public float GetFloat(string name) { return values.Get<float>(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return values.Get<float>(nameID); }
		public void SetTexture(string name, Texture value) { values.Set(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { values.Set(nameID, value); }
		public Texture GetTexture(string name) { return values.Get<Texture>(Shader.PropertyToID(name)); }
		public Texture GetTexture(int nameID) { return values.Get<Texture>(nameID); }
	}

	public sealed class ComputeShader : Object
	{
	}

	/// <summary>Draw calls and GPU bindings; the stand-in draws nothing.</summary>
	public static class Graphics
	{
		public static void SetRandomWriteTarget(int index, ComputeBuffer uav, bool preserveCounterValue) { }
		public static void ClearRandomWriteTargets() { }
	}

	/// <summary>A GPU buffer; the stand-in keeps its elements in memory so SetData/GetData round-trip.</summary>
	public sealed class ComputeBuffer
	{
		Array data;

		public int count { get; }

		/// <summary>
		/// The stride is ignored and neither argument is checked, whereas Unity throws when the
		/// count or the stride is zero or less.
		/// </summary>
		public ComputeBuffer(int count, int stride)
		{
			this.count = count;
		}

		public void SetData(Array source)
		{
			if (data == null || data.GetType() != source.GetType())
			{
				data = Array.CreateInstance(source.GetType().GetElementType(), count);
			}
			Array.Copy(source, data, Math.Min(source.Length, count));
		}

		public void GetData(Array destination)
		{
			// A destination whose array type differs from the last SetData gets nothing, whereas
			// Unity's buffer holds raw bytes that any element type of the stride's size can read
			// back.
			if (data != null && data.GetType() == destination.GetType())
			{
				Array.Copy(data, destination, Math.Min(destination.Length, count));
			}
		}

		public void Release() { data = null; }
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode
	{
		Zero = 0,
		One = 1,
		DstColor = 2,
		SrcColor = 3,
		OneMinusDstColor = 4,
		SrcAlpha = 5,
		OneMinusSrcColor = 6,
		DstAlpha = 7,
		OneMinusDstAlpha = 8,
		SrcAlphaSaturate = 9,
		OneMinusSrcAlpha = 10
	}

	public enum RenderQueue
	{
		Background = 1000,
		Geometry = 2000,
		AlphaTest = 2450,
		GeometryLast = 2500,
		Transparent = 3000,
		Overlay = 4000
	}
}
