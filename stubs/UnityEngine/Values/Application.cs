// Stand-in for the Unity engine (UnityEngine.Application, RuntimePlatform, SystemLanguage): paths from
// environment variables, fixed platform, quit through the host, log callbacks.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		PS4 = 25,
		XboxOne = 27,
		Switch = 32
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static readonly object gate = new object();
		static string dataPathValue;
		static string persistentDataPathValue;
		static LogCallback registeredCallback;

		public static event LogCallback logMessageReceived;

		/// <summary>Folder named by UNITY_DATA_PATH, else ./unity-data/Data; created on first use.</summary>
		public static string dataPath
		{
			get
			{
				lock (gate)
				{
					if (dataPathValue == null) dataPathValue = MakeFolder("UNITY_DATA_PATH", "unity-data/Data");
					return dataPathValue;
				}
			}
		}

		/// <summary>Folder named by UNITY_PERSISTENT_DATA_PATH, else ./unity-data/persistent; created on first use.</summary>
		public static string persistentDataPath
		{
			get
			{
				lock (gate)
				{
					if (persistentDataPathValue == null) persistentDataPathValue = MakeFolder("UNITY_PERSISTENT_DATA_PATH", "unity-data/persistent");
					return persistentDataPathValue;
				}
			}
		}

		static string MakeFolder(string variable, string fallback)
		{
			string path = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), fallback);
			path = Path.GetFullPath(path);
			Directory.CreateDirectory(path);
			return path.Replace('\\', '/').TrimEnd('/');
		}

		/// <summary>
		/// Unity reports the platform the player runs on; this stub always answers WindowsPlayer,
		/// and isPlaying and isEditor are fixed as well.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>English, or the SystemLanguage named by the UNITY_SYSTEM_LANGUAGE environment variable.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				string name = Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
				SystemLanguage language;
				if (!string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out language)) return language;
				return SystemLanguage.English;
			}
		}

		/// <summary>
		/// Unity closes the player; this stub only sets EngineHost.QuitRequested and returns.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }

		public static void RegisterLogCallback(LogCallback handler)
		{
			lock (gate)
			{
				registeredCallback = handler;
			}
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback registered;
			lock (gate)
			{
				registered = registeredCallback;
			}
			registered?.Invoke(condition, stackTrace, type);
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}
	}
}
