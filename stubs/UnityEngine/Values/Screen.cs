// Stand-in for the Unity engine (UnityEngine.Screen, Resolution, Cursor, CursorLockMode, SystemInfo):
// a fixed virtual display whose values the game may set.
using System;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		/// <summary>The modes the virtual display offers, smallest first, as Unity lists them.</summary>
		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1600, height = 900, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 },
				};
			}
		}

		/// <summary>
		/// Applies at once, not at frame end as in Unity.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		/// <summary>
		/// The refresh rate is ignored; currentResolution keeps reporting 60 Hz.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			SetResolution(width, height, fullscreen);
		}
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// Fixed here for every machine; Unity gives one per device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
	}
}
