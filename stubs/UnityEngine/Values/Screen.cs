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
		static readonly object gate = new object();
		static int widthValue = 1920;
		static int heightValue = 1080;
		static bool fullScreenValue = true;

		public static int width
		{
			get
			{
				lock (gate)
				{
					return widthValue;
				}
			}
		}

		public static int height
		{
			get
			{
				lock (gate)
				{
					return heightValue;
				}
			}
		}

		public static bool fullScreen
		{
			get
			{
				lock (gate)
				{
					return fullScreenValue;
				}
			}
			set
			{
				lock (gate)
				{
					fullScreenValue = value;
				}
			}
		}

		public static float dpi { get { return 96f; } }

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

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			lock (gate)
			{
				widthValue = width;
				heightValue = height;
				fullScreenValue = fullscreen;
			}
		}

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
		public static bool visible { get; set; } = true;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return 8192; } }
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string graphicsDeviceName { get { return "Stand-in"; } }
		public static int graphicsMemorySize { get { return 1024; } }
	}
}
