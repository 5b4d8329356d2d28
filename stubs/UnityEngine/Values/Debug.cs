// Stand-in for the Unity engine (UnityEngine.Debug, LogType): logging to the console and to the log callbacks.
using System;
using System.Globalization;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return EngineHost.DebugBuild; } }

		internal static void Write(LogType type, string message, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			Console.WriteLine(prefix + message);
			Application.RaiseLog(message, stackTrace ?? "", type);
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		static string Format(string format, object[] args) { return string.Format(CultureInfo.InvariantCulture, format, args); }

		public static void Log(object message) { Write(LogType.Log, Text(message), null); }
		public static void Log(object message, Object context) { Write(LogType.Log, Text(message), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message), null); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Text(message), null); }

		public static void LogException(Exception exception) { Write(LogType.Exception, exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message, exception?.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, Format(format, args), null); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, Format(format, args), null); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, Format(format, args), null); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, Format(format, args), null); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, Format(format, args), null); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, Format(format, args), null); }

		public static void Assert(bool condition)
		{
			if (!condition) Write(LogType.Assert, "Assertion failed", null);
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition) Write(LogType.Assert, Text(message), null);
		}

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}
}
