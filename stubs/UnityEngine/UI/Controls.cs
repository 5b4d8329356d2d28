// Stand-in for the Unity engine's uGUI controls and layout (UnityEngine.UI.Selectable, InputField, Dropdown,
// Slider, LayoutGroup, HorizontalOrVerticalLayoutGroup, Horizontal/VerticalLayoutGroup): values are kept; setting a
// value calls the onValueChanged listeners as Unity does; layout groups measure their active children plainly.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }

		string textValue = "";
		int limit;

		public Graphic placeholder;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();

		/// <summary>True between ActivateInputField and DeactivateInputField.</summary>
		public bool isFocused { get; private set; }

		/// <summary>Cut to characterLimit (0 = no limit); a change calls onValueChanged.</summary>
		public string text
		{
			get { return textValue; }
			set
			{
				string next = value ?? "";
				if (limit > 0 && next.Length > limit)
				{
					next = next.Substring(0, limit);
				}
				if (next == textValue)
				{
					return;
				}
				textValue = next;
				onValueChanged.Invoke(textValue);
			}
		}

		public int characterLimit
		{
			get { return limit; }
			set
			{
				limit = Mathf.Max(0, value);
				text = textValue;
			}
		}

		public void ActivateInputField() { isFocused = true; }

		/// <summary>Ends editing: calls onEndEdit with the text.</summary>
		public void DeactivateInputField()
		{
			if (!isFocused)
			{
				return;
			}
			isFocused = false;
			onEndEdit.Invoke(textValue);
		}
	}

	public class Dropdown : Selectable
	{
		public class DropdownEvent : UnityEvent<int> { }

		int current;

		public DropdownEvent onValueChanged = new DropdownEvent();

		/// <summary>A change calls onValueChanged.</summary>
		public int value
		{
			get { return current; }
			set
			{
				if (value == current)
				{
					return;
				}
				current = value;
				onValueChanged.Invoke(current);
			}
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		float current;

		public float minValue;
		public float maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();

		/// <summary>Clamped to minValue..maxValue; a change calls onValueChanged.</summary>
		public float value
		{
			get { return current; }
			set
			{
				float next = Mathf.Clamp(value, minValue, maxValue);
				if (next == current)
				{
					return;
				}
				current = next;
				onValueChanged.Invoke(current);
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();

		/// <summary>The size along one axis of the active child rects: a Text child by its preferred size.</summary>
		protected static float ChildSize(RectTransform child, int axis)
		{
			Text text = child.GetComponent<Text>();
			if (text != null)
			{
				return axis == 0 ? text.preferredWidth : text.preferredHeight;
			}
			return axis == 0 ? child.sizeDelta.x : child.sizeDelta.y;
		}

		protected List<RectTransform> ActiveChildren()
		{
			var result = new List<RectTransform>();
			for (int i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i) as RectTransform;
				if (child != null && child.gameObject.activeSelf)
				{
					result.Add(child);
				}
			}
			return result;
		}

		public abstract float preferredWidth { get; }
		public abstract float preferredHeight { get; }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;

		/// <summary>Along the group's axis the children add up with spacing; across it the largest wins.</summary>
		protected float Measure(int axis, bool alongAxis)
		{
			var children = ActiveChildren();
			float size = 0f;
			foreach (var child in children)
			{
				float s = ChildSize(child, axis);
				size = alongAxis ? size + s : Mathf.Max(size, s);
			}
			if (alongAxis && children.Count > 1)
			{
				size += spacing * (children.Count - 1);
			}
			return size + (axis == 0 ? padding.horizontal : padding.vertical);
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override float preferredWidth { get { return Measure(0, true); } }
		public override float preferredHeight { get { return Measure(1, false); } }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override float preferredWidth { get { return Measure(0, false); } }
		public override float preferredHeight { get { return Measure(1, true); } }
	}
}
