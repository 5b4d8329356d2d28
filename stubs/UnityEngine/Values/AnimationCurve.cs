// Stand-in for the Unity engine (UnityEngine.AnimationCurve, Keyframe, WrapMode, Gradient and its keys):
// curves evaluated over their keys (Hermite with the key tangents), gradients evaluated over their keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	/// <summary>
	/// Unity's Keyframe also has inWeight, outWeight and weightedMode; this stub has none of them,
	/// so its curves are evaluated as unweighted Hermite segments only.
	/// </summary>
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] m_Curve = new Keyframe[0];
		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Curve.Clone(); }
			set
			{
				List<Keyframe> list = new List<Keyframe>(value ?? new Keyframe[0]);
				list.Sort((a, b) => a.time.CompareTo(b.time));
				m_Curve = list.ToArray();
			}
		}

		public int length { get { return m_Curve.Length; } }

		public float Evaluate(float time)
		{
			Keyframe[] k = m_Curve;
			if (k.Length == 0) return 0f;
			if (k.Length == 1) return k[0].value;
			float start = k[0].time, end = k[k.Length - 1].time, span = end - start;
			if (time < start) time = Wrap(time, start, span, preWrapMode);
			else if (time > end) time = Wrap(time, start, span, postWrapMode);
			if (time <= start) return k[0].value;
			if (time >= end) return k[k.Length - 1].value;
			int i = 0;
			while (i < k.Length - 2 && time > k[i + 1].time) i++;
			Keyframe a = k[i], b = k[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
		}

		static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
			if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
			return time;
		}
	}

	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		public GradientMode mode = GradientMode.Blend;

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set
			{
				List<GradientColorKey> l = new List<GradientColorKey>(value ?? new GradientColorKey[0]);
				l.Sort((a, b) => a.time.CompareTo(b.time));
				m_ColorKeys = l.ToArray();
			}
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set
			{
				List<GradientAlphaKey> l = new List<GradientAlphaKey>(value ?? new GradientAlphaKey[0]);
				l.Sort((a, b) => a.time.CompareTo(b.time));
				m_AlphaKeys = l.ToArray();
			}
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			GradientColorKey[] ck = m_ColorKeys;
			if (ck.Length > 0)
			{
				if (time <= ck[0].time) c = ck[0].color;
				else if (time >= ck[ck.Length - 1].time) c = ck[ck.Length - 1].color;
				else
				{
					for (int i = 0; i < ck.Length - 1; i++)
					{
						if (time <= ck[i + 1].time)
						{
							float span = ck[i + 1].time - ck[i].time;
							float t = span > 0f ? (time - ck[i].time) / span : 1f;
							c = mode == GradientMode.Fixed ? ck[i + 1].color : Color.Lerp(ck[i].color, ck[i + 1].color, t);
							break;
						}
					}
				}
			}
			float alpha = 1f;
			GradientAlphaKey[] ak = m_AlphaKeys;
			if (ak.Length > 0)
			{
				if (time <= ak[0].time) alpha = ak[0].alpha;
				else if (time >= ak[ak.Length - 1].time) alpha = ak[ak.Length - 1].alpha;
				else
				{
					for (int i = 0; i < ak.Length - 1; i++)
					{
						if (time <= ak[i + 1].time)
						{
							float span = ak[i + 1].time - ak[i].time;
							float t = span > 0f ? (time - ak[i].time) / span : 1f;
							alpha = mode == GradientMode.Fixed ? ak[i + 1].alpha : Mathf.Lerp(ak[i].alpha, ak[i + 1].alpha, t);
							break;
						}
					}
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
