// Stand-in for the Unity engine (UnityEngine.Time): a simulated clock advanced by the stand-in's frame loop (scaled and unscaled time, fixed steps, frame count).
namespace UnityEngine
{
	public class Time
	{
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_RealTime;
		internal static double s_FixedTime;
		internal static int s_FrameCount;
		static float s_DeltaTime;
		static float s_UnscaledDeltaTime;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;
		static bool s_InFixedStep;

		/// <summary>Scaled seconds of the current frame (the fixed step inside FixedUpdate).</summary>
		public static float deltaTime
		{
			get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		public static float time
		{
			get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
		}

		public static float unscaledTime
		{
			get { return (float)s_UnscaledTime; }
		}

		public static float fixedTime
		{
			get { return (float)s_FixedTime; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_RealTime; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		internal static void BeginFrame(float frameTime)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = frameTime;
			s_DeltaTime = frameTime * s_TimeScale;
			s_Time += s_DeltaTime;
			s_UnscaledTime += frameTime;
			s_RealTime += frameTime;
		}

		/// <summary>Enters the next fixed step if scaled time has moved past it.</summary>
		internal static bool NextFixedStep()
		{
			if (s_FixedTime + s_FixedDeltaTime > s_Time + 1e-6)
			{
				s_InFixedStep = false;
				return false;
			}
			s_FixedTime += s_FixedDeltaTime;
			s_InFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps()
		{
			s_InFixedStep = false;
		}

		internal static void Reset()
		{
			s_Time = 0.0;
			s_UnscaledTime = 0.0;
			s_RealTime = 0.0;
			s_FixedTime = 0.0;
			// s_FrameCount keeps rising: the game's static per-frame caches (InputHelper's axes) outlive a reset.
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_InFixedStep = false;
		}
	}
}
