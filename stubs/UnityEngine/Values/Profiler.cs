// Stand-in for the Unity engine (UnityEngine.Profiling.Profiler, UnityEngine.Assertions.Assert):
// the profiler does nothing but report the managed heap; assertions log like Unity's.
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static bool enabled { get; set; }

		public static void BeginSample(string name) { }
		public static void BeginSample(string name, Object targetObject) { }
		public static void EndSample() { }

		static uint Managed() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }

		public static uint GetMonoUsedSize() { return Managed(); }
		public static uint GetMonoHeapSize() { return Managed(); }
		public static uint GetTotalAllocatedMemory() { return Managed(); }
		public static uint GetTotalReservedMemory() { return Managed(); }
	}
}

namespace UnityEngine.Assertions
{
	/// <summary>Failed assertions log an Assert message, as Unity does by default.</summary>
	public static class Assert
	{
		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message)
		{
			if (!condition) Debug.Write(LogType.Assert, "Assertion failure. Value was False" + (message == null ? "" : "\n" + message), null);
		}

		public static void IsFalse(bool condition) { IsFalse(condition, null); }
		public static void IsFalse(bool condition, string message) { IsTrue(!condition, message); }
	}
}
