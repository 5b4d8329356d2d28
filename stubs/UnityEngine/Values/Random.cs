// Stand-in for the Unity engine (UnityEngine.Random): seedable pseudo-random numbers (not Unity's generator).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly object gate = new object();
		static System.Random rng = new System.Random();

		/// <summary>Restart the sequence from a seed (tests use this for repeatable runs).</summary>
		public static void InitState(int seed)
		{
			lock (gate)
			{
				rng = new System.Random(seed);
			}
		}

		static double Next()
		{
			lock (gate)
			{
				return rng.NextDouble();
			}
		}

		/// <summary>A float in [0,1] inclusive.</summary>
		public static float value { get { return (float)Math.Min(1.0, Next() * (1.0 + 1e-7)); } }

		/// <summary>A float in [min,max] inclusive.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>An int in [min,max) (max exclusive); returns min when max &lt;= min.</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			lock (gate)
			{
				return rng.Next(min, max);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3((float)Next() * 2f - 1f, (float)Next() * 2f - 1f, (float)Next() * 2f - 1f);
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2((float)Next() * 2f - 1f, (float)Next() * 2f - 1f);
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					if (v.sqrMagnitude > 1E-06f) return v.normalized;
				}
			}
		}

		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
