// Stand-in for the Unity engine (no Unity here): the points of the stand-in's frame loop where its
// own modules (input, physics, animation, navigation, tweens) do their per-frame work. Not Unity API.
namespace UnityEngine
{
	internal static class PlayerLoopHooks
	{
		/// <summary>Start of a frame, before any Update (input edges are computed here).</summary>
		internal static event System.Action EarlyUpdate;
		/// <summary>After the FixedUpdate messages of one fixed step (rigidbodies, trigger and collision checks).</summary>
		internal static event System.Action PhysicsStep;
		/// <summary>After the Update messages and coroutines, before LateUpdate.</summary>
		internal static event System.Action PreLateUpdate;
		/// <summary>End of a frame, after LateUpdate and the deferred destroys.</summary>
		internal static event System.Action EndOfFrame;

		/// <summary>EngineHost.Reset: everything was destroyed and time restarts (modules clear their own state).</summary>
		internal static event System.Action EngineReset;

		internal static void RaiseEarlyUpdate() { EarlyUpdate?.Invoke(); }
		internal static void RaisePhysicsStep() { PhysicsStep?.Invoke(); }
		internal static void RaisePreLateUpdate() { PreLateUpdate?.Invoke(); }
		internal static void RaiseEndOfFrame() { EndOfFrame?.Invoke(); }
		internal static void RaiseEngineReset() { EngineReset?.Invoke(); }
	}
}
