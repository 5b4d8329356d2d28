using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// Measures frames per second over half-second spans of real time.
	/// </summary>
	public class CalculateFPS : MonoBehaviour
	{
		private const float Span = 0.5f;

		private int frames;
		private float spanStart;

		public float Current { get; private set; }

		private void Start()
		{
			this.spanStart = Time.realtimeSinceStartup;
		}

		private void Update()
		{
			this.frames++;
			float elapsed = Time.realtimeSinceStartup - this.spanStart;
			if (elapsed >= Span)
			{
				this.Current = this.frames / elapsed;
				this.frames = 0;
				this.spanStart = Time.realtimeSinceStartup;
			}
		}
	}
}
