// Stand-in for the Unity engine (UnityEngine.Input): reads the scripted input that the host sets through
// EngineInput. Down/Up edges are computed once per frame at the start of the frame.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Host side (not Unity API): the one scripted input source behind Input (and the input assets).
	/// Changes made between frames show as GetKeyDown/GetKeyUp/GetButtonDown/Up during the next frame.</summary>
	public static class EngineInput
	{
		internal static readonly object gate = new object();
		internal static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> downKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> upKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<string> heldButtons = new HashSet<string>();
		internal static readonly HashSet<string> downButtons = new HashSet<string>();
		internal static readonly HashSet<string> upButtons = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 mousePosition;
		internal static bool resetThisFrame;

		static readonly HashSet<KeyCode> pendingDownKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pendingUpKeys = new HashSet<KeyCode>();
		static readonly HashSet<string> pendingDownButtons = new HashSet<string>();
		static readonly HashSet<string> pendingUpButtons = new HashSet<string>();

		static EngineInput()
		{
			PlayerLoopHooks.EarlyUpdate += BeginFrame;
			PlayerLoopHooks.EngineReset += Clear;
		}

		public static void Press(KeyCode key)
		{
			lock (gate)
			{
				if (heldKeys.Add(key)) pendingDownKeys.Add(key);
			}
		}

		public static void Release(KeyCode key)
		{
			lock (gate)
			{
				if (heldKeys.Remove(key)) pendingUpKeys.Add(key);
			}
		}

		public static void SetButton(string name, bool pressed)
		{
			lock (gate)
			{
				if (pressed)
				{
					if (heldButtons.Add(name)) pendingDownButtons.Add(name);
				}
				else if (heldButtons.Remove(name))
				{
					pendingUpButtons.Add(name);
				}
			}
		}

		public static void SetAxis(string name, float value)
		{
			lock (gate)
			{
				axes[name] = value;
			}
		}

		public static void SetMousePosition(Vector3 position)
		{
			lock (gate)
			{
				mousePosition = position;
			}
		}

		/// <summary>Release everything at once, without edges, and forget axes and mouse.</summary>
		public static void Clear()
		{
			lock (gate)
			{
				heldKeys.Clear();
				downKeys.Clear();
				upKeys.Clear();
				pendingDownKeys.Clear();
				pendingUpKeys.Clear();
				heldButtons.Clear();
				downButtons.Clear();
				upButtons.Clear();
				pendingDownButtons.Clear();
				pendingUpButtons.Clear();
				axes.Clear();
				mousePosition = Vector3.zero;
				resetThisFrame = false;
			}
		}

		static void BeginFrame()
		{
			lock (gate)
			{
				resetThisFrame = false;
				downKeys.Clear();
				downKeys.UnionWith(pendingDownKeys);
				pendingDownKeys.Clear();
				upKeys.Clear();
				upKeys.UnionWith(pendingUpKeys);
				pendingUpKeys.Clear();
				downButtons.Clear();
				downButtons.UnionWith(pendingDownButtons);
				pendingDownButtons.Clear();
				upButtons.Clear();
				upButtons.UnionWith(pendingUpButtons);
				pendingUpButtons.Clear();
			}
		}
	}

	public static class Input
	{
		// Every query locks EngineInput.gate: that first touch runs EngineInput's static constructor,
		// which hooks the frame start.
		static bool Query(HashSet<KeyCode> set, KeyCode key)
		{
			lock (EngineInput.gate)
			{
				return !EngineInput.resetThisFrame && set.Contains(key);
			}
		}

		static bool Query(HashSet<string> set, string name)
		{
			lock (EngineInput.gate)
			{
				return !EngineInput.resetThisFrame && set.Contains(name);
			}
		}

		public static bool GetKey(KeyCode key) { return Query(EngineInput.heldKeys, key); }
		public static bool GetKeyDown(KeyCode key) { return Query(EngineInput.downKeys, key); }
		public static bool GetKeyUp(KeyCode key) { return Query(EngineInput.upKeys, key); }

		public static bool GetButton(string buttonName) { return Query(EngineInput.heldButtons, buttonName); }
		public static bool GetButtonDown(string buttonName) { return Query(EngineInput.downButtons, buttonName); }
		public static bool GetButtonUp(string buttonName) { return Query(EngineInput.upButtons, buttonName); }

		public static float GetAxis(string axisName)
		{
			lock (EngineInput.gate)
			{
				float value;
				if (EngineInput.resetThisFrame || !EngineInput.axes.TryGetValue(axisName, out value)) return 0f;
				return value;
			}
		}

		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static Vector3 mousePosition
		{
			get
			{
				lock (EngineInput.gate)
				{
					return EngineInput.mousePosition;
				}
			}
		}

		public static bool anyKey
		{
			get
			{
				lock (EngineInput.gate)
				{
					return !EngineInput.resetThisFrame && (EngineInput.heldKeys.Count > 0 || EngineInput.heldButtons.Count > 0);
				}
			}
		}

		public static bool anyKeyDown
		{
			get
			{
				lock (EngineInput.gate)
				{
					return !EngineInput.resetThisFrame && (EngineInput.downKeys.Count > 0 || EngineInput.downButtons.Count > 0);
				}
			}
		}

		/// <summary>Every key, button and axis reads as released/zero for the rest of this frame.</summary>
		public static void ResetInputAxes()
		{
			lock (EngineInput.gate)
			{
				EngineInput.resetThisFrame = true;
			}
		}
	}
}
