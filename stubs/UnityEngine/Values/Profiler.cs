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
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage)
		{
		}
	}

	/// <summary>Failed assertions log an Assert message (Unity's default; raiseExceptions turns them into exceptions).</summary>
	public static class Assert
	{
		public static bool raiseExceptions = false;

		static void Fail(string message, string userMessage)
		{
			if (raiseExceptions) throw new AssertionException(message, userMessage);
			Debug.Write(LogType.Assert, userMessage == null ? message : message + "\n" + userMessage, null);
		}

		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message)
		{
			if (!condition) Fail("Assertion failure. Value was False", message);
		}

		public static void IsFalse(bool condition) { IsFalse(condition, null); }
		public static void IsFalse(bool condition, string message)
		{
			if (condition) Fail("Assertion failure. Value was True", message);
		}

		public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
		public static void AreEqual<T>(T expected, T actual, string message)
		{
			if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Assertion failure. Values are not equal.\nExpected: " + expected + " == " + actual, message);
		}

		public static void IsNull(Object value) { IsNull(value, null); }
		public static void IsNull(Object value, string message)
		{
			if (value != null) Fail("Assertion failure. Value was not Null", message);
		}

		public static void IsNotNull(Object value) { IsNotNull(value, null); }
		public static void IsNotNull(Object value, string message)
		{
			if (value == null) Fail("Assertion failure. Value was Null", message);
		}
	}
}
