// Stand-in for the Unity engine (UnityEngine.Mathf): float math helpers.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Float math helpers: thin float wrappers over System.Math, plus clamping and interpolation
	/// built on Clamp01, wrapping built on Repeat, and a 2D noise made from hashed gradients.
	/// </summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int v) { return Math.Abs(v); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Log(float f, float p) { return (float)Math.Log(f, p); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}

		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
		}

		public static float Repeat(float t, float length) { return Clamp(t - Floor(t / length) * length, 0f, length); }

		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Math.Abs(t - length);
		}

		public static float InverseLerp(float a, float b, float value)
		{
			if (a != b) return Clamp01((value - a) / (b - a));
			return 0f;
		}

		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360f);
			if (d > 180f) d -= 360f;
			return d;
		}

		/// <summary>Smooth value noise in [0,1] (a plain gradient noise, not Unity's exact table).</summary>
		public static float PerlinNoise(float x, float y)
		{
			int x0 = FloorToInt(x), y0 = FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			float u = Fade(fx), v = Fade(fy);
			float n00 = Grad(x0, y0, fx, fy);
			float n10 = Grad(x0 + 1, y0, fx - 1f, fy);
			float n01 = Grad(x0, y0 + 1, fx, fy - 1f);
			float n11 = Grad(x0 + 1, y0 + 1, fx - 1f, fy - 1f);
			float nx0 = n00 + (n10 - n00) * u;
			float nx1 = n01 + (n11 - n01) * u;
			// The blended value is clamped into [0,1], whereas Unity's PerlinNoise may return
			// values slightly below 0 or above 1.
			return Clamp01((nx0 + (nx1 - nx0) * v) * 0.70710677f + 0.5f);
		}

		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }

		static float Grad(int ix, int iy, float dx, float dy)
		{
			unchecked
			{
				uint h = (uint)(ix * 374761393 + iy * 668265263);
				h = (h ^ (h >> 13)) * 1274126177u;
				float a = (h & 0xFFFF) / 65536f * 2f * PI;
				return (float)Math.Cos(a) * dx + (float)Math.Sin(a) * dy;
			}
		}
	}
}
