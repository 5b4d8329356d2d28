// Stand-in for the Unity engine (UnityEngine.Random): seedable pseudo-random numbers (not Unity's generator).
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

		/// <summary>A float in [0,1).</summary>
		public static float value { get { return (float)Next(); } }

		/// <summary>A float between min and max.</summary>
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

	}
}
