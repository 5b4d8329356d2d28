// Stand-in for the Unity Test Tools integration-test helper (global IntegrationTest): assertions are logged.
using UnityEngine;

public static class IntegrationTest
{
	public static void Pass()
	{
		Debug.Log("IntegrationTest passed");
	}

	public static void Assert(bool condition)
	{
		Assert(null, condition, null);
	}

	public static void Assert(bool condition, string message)
	{
		Assert(null, condition, message);
	}

	public static void Assert(GameObject go, bool condition)
	{
		Assert(go, condition, null);
	}

	public static void Assert(GameObject go, bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("IntegrationTest assertion failed" + (go != null ? " on " + go.name : "") + ": " + message);
		}
	}
}
