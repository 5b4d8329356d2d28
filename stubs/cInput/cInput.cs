// Stand-in for the cInput asset (an input-binding table over the engine's input) and its cGUI.
// Declared in namespace UnityEngine, not global: PlayerInputUtil.cs aliases the name cInput to another
// type (a global cInput would clash with that alias, CS0576), while the other callers see
// UnityEngine.cInput through their `using UnityEngine;`. The alias still wins in PlayerInputUtil.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Named actions, each bound to a primary (1) and a secondary (2) key, read through UnityEngine.Input.
	/// Key names: KeyCode names ("LeftArrow", "JoystickButton0"), "None" for an empty slot, and axis
	/// directions read with Input.GetAxis: "Mouse Left/Right/Up/Down" ("Mouse Horizontal", "Mouse
	/// Vertical", scaled by mouseSensitivity), "Mouse Wheel Up/Down" ("Mouse Wheel") and "Joy{n} Axis {m}+"
	/// or "-" (axis "Joy{n} Axis {m}"). Axes are pairs of actions (SetAxis); GetAxis gives positive minus
	/// negative, without smoothing. The table is kept in memory only (usePlayerPrefs saves nothing).
	/// ChangeKey with the scan flags waits for the next key of the allowed kinds, binds it and puts its name
	/// in scanResultKeyName; Escape cancels the scan (scanInputCancel).
	/// </summary>
	public static class cInput
	{
		private const string NoKey = "None";

		private class Slot
		{
			public string name = NoKey;
			public KeyCode key;
			public string axis;
			public float sign;
			public bool mouse;
			public bool previous;
			public bool current;
		}

		private class Binding
		{
			public readonly Slot[] slots = { new Slot(), new Slot() };
			public string[] defaults;
		}

		private static readonly Dictionary<string, Binding> bindings = new Dictionary<string, Binding>();
		private static readonly Dictionary<string, string[]> axes = new Dictionary<string, string[]>();

		private static string scanAction;
		private static int scanSlot;
		private static bool scanMouseAxes, scanMouseButtons, scanJoyAxes, scanJoyButtons, scanKeyboard;

		public static bool usePlayerPrefs;
		public static bool allowDuplicates;
		public static float deadzone = 0.05f;
		public static float mouseSensitivity = 1f;

		public static bool scanning { get; private set; }
		public static bool scanInputCancel { get; private set; }
		public static string scanResultKeyName { get; private set; } = string.Empty;

		static cInput()
		{
			PlayerLoopHooks.EarlyUpdate += UpdateAxisButtons;
			PlayerLoopHooks.PreLateUpdate += UpdateScan;
		}

		/// <summary>Readies the table (the asset's own set-up object is not needed here).</summary>
		public static void Init(bool useGUI)
		{
		}

		public static void SetKey(string action, string primary, string secondary = NoKey)
		{
			Binding binding = new Binding();
			bindings[action] = binding;
			Assign(action, binding, 0, primary);
			Assign(action, binding, 1, secondary);
			binding.defaults = new[] { binding.slots[0].name, binding.slots[1].name };
		}

		public static void ChangeKey(string action, string primary, string secondary)
		{
			Binding binding;
			if (!bindings.TryGetValue(action, out binding))
			{
				Debug.LogError("cInput: no action named " + action);
				return;
			}
			Assign(action, binding, 0, primary);
			Assign(action, binding, 1, secondary);
		}

		/// <summary>Starts a scan for a new key of slot input (1 or 2) of the action.</summary>
		public static void ChangeKey(string action, int input, bool mouseAx, bool mouseBut, bool joyAx, bool joyBut, bool keyb)
		{
			scanAction = action;
			scanSlot = input == 2 ? 1 : 0;
			scanMouseAxes = mouseAx;
			scanMouseButtons = mouseBut;
			scanJoyAxes = joyAx;
			scanJoyButtons = joyBut;
			scanKeyboard = keyb;
			scanInputCancel = false;
			scanning = true;
		}

		public static bool Exist(string action)
		{
			return bindings.ContainsKey(action);
		}

		public static string GetText(string action, int input)
		{
			Binding binding;
			if (!bindings.TryGetValue(action, out binding))
			{
				return string.Empty;
			}
			return binding.slots[input == 2 ? 1 : 0].name;
		}

		public static void SetAxis(string name, string negativeAction, string positiveAction)
		{
			axes[name] = new[] { negativeAction, positiveAction };
		}

		public static bool GetButton(string action)
		{
			return Strength(action) > deadzone;
		}

		public static bool GetButtonDown(string action)
		{
			return AnySlot(action, slot => slot.axis != null ? slot.current && !slot.previous : slot.key != KeyCode.None && Input.GetKeyDown(slot.key));
		}

		public static bool GetButtonUp(string action)
		{
			return AnySlot(action, slot => slot.axis != null ? !slot.current && slot.previous : slot.key != KeyCode.None && Input.GetKeyUp(slot.key));
		}

		private static bool AnySlot(string action, Func<Slot, bool> test)
		{
			Binding binding;
			if (!bindings.TryGetValue(action, out binding))
			{
				return false;
			}
			foreach (Slot slot in binding.slots)
			{
				if (test(slot))
				{
					return true;
				}
			}
			return false;
		}

		public static float GetAxis(string name)
		{
			string[] pair;
			if (!axes.TryGetValue(name, out pair))
			{
				return 0f;
			}
			return Strength(pair[1]) - Strength(pair[0]);
		}

		/// <summary>True while any joystick axis ("Joy1..4 Axis 1..10") is beyond the dead zone.</summary>
		public static bool JoyAxisInput()
		{
			for (int joy = 1; joy <= 4; joy++)
			{
				for (int axis = 1; axis <= 10; axis++)
				{
					if (Mathf.Abs(Input.GetAxis("Joy" + joy + " Axis " + axis)) > deadzone)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>Puts back the keys every action was given by SetKey.</summary>
		public static void ResetInputs()
		{
			foreach (KeyValuePair<string, Binding> pair in bindings)
			{
				Assign(pair.Key, pair.Value, 0, pair.Value.defaults[0]);
				Assign(pair.Key, pair.Value, 1, pair.Value.defaults[1]);
			}
		}

		/// <summary>Forgets every action and axis.</summary>
		public static void Clear()
		{
			bindings.Clear();
			axes.Clear();
			scanning = false;
		}

		private static void Assign(string action, Binding binding, int index, string keyName)
		{
			if (string.IsNullOrEmpty(keyName))
			{
				keyName = NoKey;
			}
			if (!allowDuplicates && keyName != NoKey)
			{
				foreach (KeyValuePair<string, Binding> other in bindings)
				{
					for (int i = 0; i < 2; i++)
					{
						if ((other.Key != action || i != index) && other.Value.slots[i].name == keyName)
						{
							other.Value.slots[i] = new Slot();
						}
					}
				}
			}
			binding.slots[index] = Parse(keyName);
		}

		private static Slot Parse(string keyName)
		{
			Slot slot = new Slot { name = keyName };
			switch (keyName)
			{
				case "Mouse Left": slot.axis = "Mouse Horizontal"; slot.sign = -1f; slot.mouse = true; return slot;
				case "Mouse Right": slot.axis = "Mouse Horizontal"; slot.sign = 1f; slot.mouse = true; return slot;
				case "Mouse Down": slot.axis = "Mouse Vertical"; slot.sign = -1f; slot.mouse = true; return slot;
				case "Mouse Up": slot.axis = "Mouse Vertical"; slot.sign = 1f; slot.mouse = true; return slot;
				case "Mouse Wheel Down": slot.axis = "Mouse Wheel"; slot.sign = -1f; return slot;
				case "Mouse Wheel Up": slot.axis = "Mouse Wheel"; slot.sign = 1f; return slot;
			}
			if (keyName.StartsWith("Joy") && keyName.Contains(" Axis ") && (keyName.EndsWith("+") || keyName.EndsWith("-")))
			{
				slot.axis = keyName.Substring(0, keyName.Length - 1);
				slot.sign = keyName.EndsWith("+") ? 1f : -1f;
				return slot;
			}
			if (keyName != NoKey && !Enum.TryParse(keyName, out slot.key))
			{
				Debug.LogWarning("cInput: unknown key name " + keyName);
			}
			return slot;
		}

		private static float SlotValue(Slot slot)
		{
			if (slot.axis != null)
			{
				float value = Mathf.Max(0f, slot.sign * Input.GetAxis(slot.axis));
				return slot.mouse ? value * mouseSensitivity : value;
			}
			return slot.key != KeyCode.None && Input.GetKey(slot.key) ? 1f : 0f;
		}

		private static float Strength(string action)
		{
			Binding binding;
			if (action == null || !bindings.TryGetValue(action, out binding))
			{
				return 0f;
			}
			return Mathf.Max(SlotValue(binding.slots[0]), SlotValue(binding.slots[1]));
		}

		// Start of a frame: the pressed state of axis-bound keys, for GetButtonDown and GetButtonUp.
		private static void UpdateAxisButtons()
		{
			foreach (Binding binding in bindings.Values)
			{
				foreach (Slot slot in binding.slots)
				{
					if (slot.axis != null)
					{
						slot.previous = slot.current;
						slot.current = SlotValue(slot) > deadzone;
					}
				}
			}
		}

		// After the Update messages: a scan takes the first new key of the allowed kinds.
		private static void UpdateScan()
		{
			if (!scanning)
			{
				return;
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				scanning = false;
				scanInputCancel = true;
				return;
			}
			string found = null;
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
			{
				int code = (int)key;
				bool allowed = code >= 330 ? scanJoyButtons : code >= 323 ? scanMouseButtons : code > 0 && scanKeyboard;
				if (allowed && Input.GetKeyDown(key))
				{
					found = key.ToString();
					break;
				}
			}
			if (found == null && scanMouseAxes)
			{
				foreach (string name in new[] { "Mouse Left", "Mouse Right", "Mouse Up", "Mouse Down", "Mouse Wheel Up", "Mouse Wheel Down" })
				{
					if (SlotValue(Parse(name)) > deadzone)
					{
						found = name;
						break;
					}
				}
			}
			for (int joy = 1; found == null && scanJoyAxes && joy <= 4; joy++)
			{
				for (int axis = 1; found == null && axis <= 10; axis++)
				{
					float value = Input.GetAxis("Joy" + joy + " Axis " + axis);
					if (Mathf.Abs(value) > 0.5f)
					{
						found = "Joy" + joy + " Axis " + axis + (value > 0f ? "+" : "-");
					}
				}
			}
			if (found == null)
			{
				return;
			}
			scanning = false;
			scanResultKeyName = found;
			Binding binding;
			if (bindings.TryGetValue(scanAction, out binding))
			{
				Assign(scanAction, binding, scanSlot, found);
			}
		}
	}
}

/// <summary>Stand-in for cInput's key-binding GUI: nothing is drawn here.</summary>
public static class cGUI
{
	public static void ToggleGUI()
	{
	}

	public static void ShowInputGUI()
	{
	}
}
