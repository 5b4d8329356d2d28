// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUILayoutOption, GUIStyle,
// GUIStyleState, GUISkin, GUIUtility): nothing is drawn and layout calls do nothing. A control returns the value it
// was given, except that a host can press a control by its label through IMGUIHost (not Unity API).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The host's scripted GUI input (not Unity API). Click(label) queues a press; the next enabled Button whose
	/// label matches returns true once (Toggle flips, SelectionGrid and Toolbar select that entry).
	/// From the first use of IMGUIHost on, the end of every frame sends OnGUI to the active and enabled
	/// MonoBehaviours that declare it (the stand-in's loop does not send OnGUI otherwise).
	/// </summary>
	public static class IMGUIHost
	{
		static readonly List<string> pending = new List<string>();

		static IMGUIHost()
		{
			PlayerLoopHooks.EndOfFrame += SendOnGUI;
			PlayerLoopHooks.EngineReset += () => { lock (pending) { pending.Clear(); } };
		}

		static void SendOnGUI()
		{
			foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
			{
				if (!behaviour || !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				var method = Messages.FindByName(behaviour.GetType(), "OnGUI");
				if (method == null || method.GetParameters().Length != 0)
				{
					continue;
				}
				GUI.enabled = true;
				GUI.contentColor = Color.white;
				GUI.matrix = Matrix4x4.identity;
				Messages.Send(behaviour, method);
			}
		}

		public static void Click(string label)
		{
			lock (pending)
			{
				pending.Add(label);
			}
		}

		internal static bool Consume(string label)
		{
			if (!GUI.enabled || label == null)
			{
				return false;
			}
			lock (pending)
			{
				return pending.Remove(label);
			}
		}

		internal static int ConsumeAny(string[] labels, int selected)
		{
			if (labels == null)
			{
				return selected;
			}
			for (int i = 0; i < labels.Length; i++)
			{
				if (Consume(labels[i]))
				{
					return i;
				}
			}
			return selected;
		}
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public bool wordWrap;
		public TextAnchor alignment = TextAnchor.UpperLeft;

		public GUIStyle() { }
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle textField = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle toggle = new GUIStyle();
		public GUIStyle window = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
				* Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin skinValue;

		public static bool enabled = true;
		public static Color contentColor = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		static GUI()
		{
			PlayerLoopHooks.EngineReset += () =>
			{
				enabled = true;
				contentColor = Color.white;
				matrix = Matrix4x4.identity;
				skinValue = null;
			};
		}

		public static GUISkin skin
		{
			get
			{
				if (skinValue == null)
				{
					skinValue = new GUISkin();
				}
				return skinValue;
			}
			set { skinValue = value; }
		}

		public static bool Button(Rect position, string text) { return IMGUIHost.Consume(text); }
		public static void Box(Rect position, string text) { }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void DragWindow() { }
	}

	public class GUILayout
	{
		static readonly GUILayoutOption option = new GUILayoutOption();

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return IMGUIHost.Consume(text); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			return IMGUIHost.Consume(text) ? !value : value;
		}

		public static string TextField(string text, params GUILayoutOption[] options) { return text; }

		public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
		{
			return text != null && maxLength > 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return value;
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			return IMGUIHost.ConsumeAny(texts, selected);
		}

		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			return IMGUIHost.ConsumeAny(texts, selected);
		}

		/// <summary>Runs the window's contents (so its controls can be pressed) and returns its rect.</summary>
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			func?.Invoke(id);
			return screenRect;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Space(float pixels) { }

		public static GUILayoutOption Width(float width) { return option; }
		public static GUILayoutOption Height(float height) { return option; }
		public static GUILayoutOption MinWidth(float minWidth) { return option; }
		public static GUILayoutOption MaxWidth(float maxWidth) { return option; }
		public static GUILayoutOption MinHeight(float minHeight) { return option; }
		public static GUILayoutOption MaxHeight(float maxHeight) { return option; }
		public static GUILayoutOption ExpandWidth(bool expand) { return option; }
	}
}
