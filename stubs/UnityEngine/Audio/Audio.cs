// Stand-in for the Unity engine (UnityEngine.AudioClip, AudioSource, AudioListener): silent playback that keeps its position, so isPlaying and time behave as with sound.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom,
	}

	public sealed class AudioClip : Object
	{
		int sampleCount;
		int channelCount = 1;
		int sampleRate = 44100;

		AudioClip()
		{
		}

		/// <summary>A clip of lengthSamples samples at frequency Hz (its length is lengthSamples / frequency seconds).</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// The stream argument is ignored: the stub keeps no sample data, only the counts from
			// which length is worked out.
			return new AudioClip
			{
				name = name,
				sampleCount = lengthSamples,
				channelCount = channels,
				sampleRate = frequency,
			};
		}

		public float length { get { return this.sampleRate > 0 ? (float)this.sampleCount / this.sampleRate : 0f; } }
		public int samples { get { return this.sampleCount; } }
		public int channels { get { return this.channelCount; } }
		public int frequency { get { return this.sampleRate; } }
		public bool UnloadAudioData()
		{
			// This stub always returns true because it never loads or frees any data, whereas
			// Unity reports whether unloading actually succeeded.
			return true;
		}
	}

	public class AudioBehaviour : Behaviour
	{
	}

	public sealed class AudioListener : AudioBehaviour
	{
		static float masterVolume = 1f;

		static AudioListener()
		{
			PlayerLoopHooks.EngineReset += () =>
			{
				masterVolume = 1f;
				pause = false;
			};
		}

		public static float volume
		{
			get { return masterVolume; }
			set { masterVolume = Mathf.Clamp01(value); }
		}

		/// <summary>While true, every AudioSource except those with ignoreListenerPause holds its position.</summary>
		public static bool pause { get; set; }
	}

	/// <summary>
	/// Plays without sound: the position advances with real (unscaled) time times |pitch|. A clip
	/// that does not loop stops when its length has passed; one-shots count as playing until theirs has.
	/// </summary>
	public sealed class AudioSource : AudioBehaviour
	{
		AudioClip mainClip;
		bool playing;
		bool paused;
		float position;
		float sourceVolume = 1f;
		readonly List<float> oneShotsLeft = new List<float>();

		public AudioClip clip
		{
			get { return this.mainClip; }
			set
			{
				if (this.mainClip != value)
				{
					this.mainClip = value;
					this.playing = false;
					this.paused = false;
					this.position = 0f;
				}
			}
		}

		public float volume
		{
			get { return this.sourceVolume; }
			set { this.sourceVolume = Mathf.Clamp01(value); }
		}

		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerPause { get; set; }
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }

		public bool isPlaying
		{
			get { return (this.playing && !this.paused) || this.oneShotsLeft.Count > 0; }
		}

		/// <summary>Seconds into the clip.</summary>
		public float time
		{
			get { return this.position; }
			set { this.position = this.mainClip != null ? Mathf.Clamp(value, 0f, this.mainClip.length) : 0f; }
		}

		public void Play()
		{
			if (this.mainClip == null)
			{
				return;
			}
			this.playing = true;
			this.paused = false;
			this.position = 0f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			this.PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			// volumeScale is ignored, since nothing is heard and only the clip's length is counted
			// down. A null clip is skipped silently, where Unity logs a warning about the null
			// AudioClip.
			if (clip != null && this.isActiveAndEnabled)
			{
				this.oneShotsLeft.Add(clip.length);
			}
		}

		public void Stop()
		{
			this.playing = false;
			this.paused = false;
			this.position = 0f;
			this.oneShotsLeft.Clear();
		}

		public void Pause()
		{
			if (this.playing)
			{
				this.paused = true;
			}
		}

		public void UnPause()
		{
			this.paused = false;
		}

		void OnEnable()
		{
			if (this.playOnAwake && this.mainClip != null)
			{
				this.Play();
			}
		}

		void OnDisable()
		{
			this.Stop();
		}

		void Update()
		{
			if (AudioListener.pause && !this.ignoreListenerPause)
			{
				return;
			}
			float dt = Time.unscaledDeltaTime;
			float step = dt * Mathf.Abs(this.pitch);
			for (int i = this.oneShotsLeft.Count - 1; i >= 0; i--)
			{
				this.oneShotsLeft[i] -= step;
				if (this.oneShotsLeft[i] <= 0f)
				{
					this.oneShotsLeft.RemoveAt(i);
				}
			}
			if (!this.playing || this.paused || this.mainClip == null)
			{
				return;
			}
			this.position += step;
			float length = this.mainClip.length;
			if (this.position >= length)
			{
				if (this.loop && length > 0f)
				{
					this.position %= length;
				}
				else
				{
					this.playing = false;
					this.position = 0f;
				}
			}
		}
	}
}
