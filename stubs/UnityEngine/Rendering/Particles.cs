// Stand-in for the Unity engine (UnityEngine.ParticleSystem and its main module): no particles are simulated;
// the system keeps its play state on the scaled clock. A non-looping system plays for `duration` and stays alive
// for `startLifetime` more, as Unity's does; playOnAwake starts it when it is created.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		/// <summary>Unity hands out the module as a struct that writes through to its system.</summary>
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public bool loop { get { return system.loopValue; } set { system.loopValue = value; } }
			public float duration { get { return system.durationValue; } set { system.durationValue = value; } }
		}

		bool loopValue = true;
		float durationValue = 5f;
		// Particles emitted last live this long after emission ends.
		const float StartLifetime = 5f;

		// Play state is not copied by Instantiate: a copy starts playing when it is made, as with playOnAwake.
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float playStart;
		[System.NonSerialized] float stopTime = float.NegativeInfinity;

		public ParticleSystem()
		{
			StartPlaying();
		}

		public MainModule main { get { return new MainModule(this); } }

		/// <summary>True from Play until Stop, or until a non-looping system has emitted for its duration and its particles died.</summary>
		public bool isPlaying
		{
			get
			{
				if (playing && !loopValue && Time.time >= playStart + durationValue + StartLifetime)
				{
					playing = false;
					stopTime = float.NegativeInfinity;
				}
				return playing;
			}
		}

		void StartPlaying()
		{
			playing = true;
			playStart = Time.time;
		}

		bool SelfAlive()
		{
			return isPlaying || Time.time < stopTime + StartLifetime;
		}

		ParticleSystem[] Family(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (var ps in Family(withChildren))
			{
				if (!ps.isPlaying)
				{
					ps.StartPlaying();
				}
			}
		}

		/// <summary>Stops emitting; live particles fade out over their lifetime (IsAlive stays true until then).</summary>
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (var ps in Family(withChildren))
			{
				if (ps.isPlaying)
				{
					ps.playing = false;
					ps.stopTime = Time.time;
				}
			}
		}

		/// <summary>Removes the live particles.</summary>
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			foreach (var ps in Family(withChildren))
			{
				ps.stopTime = float.NegativeInfinity;
			}
		}

		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			foreach (var ps in Family(withChildren))
			{
				if (ps.SelfAlive())
				{
					return true;
				}
			}
			return false;
		}
	}
}
