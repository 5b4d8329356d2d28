// Stand-in for the Unity engine's uGUI (UnityEngine.UI.Graphic, MaskableGraphic, Text, Image) and Canvas,
// CanvasGroup, CanvasScaler, RectTransformUtility: values are kept, nothing is drawn. Text measures itself plainly
// (half an em per character, a whole em for wide ones, one line per fontSize * lineSpacing, wrapped at its rect's width).
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		/// <summary>Layout is never pending in the stand-in, so there is nothing to flush.</summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool blocksRaycasts = true;
		public bool interactable = true;
	}

	public static class RectTransformUtility
	{
		/// <summary>With no camera the screen point is taken as a world point (a screen-space overlay canvas).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world))
			{
				return false;
			}
			Vector3 local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			Vector3 p = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(p.x, p.y);
		}

		static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 world)
		{
			if (cam == null)
			{
				world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
				return true;
			}
			// The ray through the screen point, met with the rectangle's plane.
			Rect pixels = cam.pixelRect;
			float vx = pixels.width > 0f ? (screenPoint.x - pixels.x) / pixels.width : 0f;
			float vy = pixels.height > 0f ? (screenPoint.y - pixels.y) / pixels.height : 0f;
			Vector3 origin = cam.transform.position;
			Vector3 direction = cam.ViewportToWorldPoint(new Vector3(vx, vy, 1f)) - origin;
			Vector3 normal = rect.rotation * Vector3.forward;
			float denominator = Vector3.Dot(direction, normal);
			if (Mathf.Approximately(denominator, 0f))
			{
				world = Vector3.zero;
				return false;
			}
			float t = Vector3.Dot(rect.position - origin, normal) / denominator;
			world = origin + direction * t;
			return t >= 0f;
		}
	}
}

namespace UnityEngine.UI
{
	public sealed class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}

	/// <summary>Adding one turns the object's Transform into a RectTransform, as in Unity.</summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>Marks layout and vertices for rebuilding; the stand-in has nothing to rebuild.</summary>
		public virtual void SetAllDirty() { }

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		protected string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font;
		public int fontSize = 14;
		public float lineSpacing = 1f;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public bool resizeTextForBestFit;

		/// <summary>Half an em per character, a whole em for CJK and other wide characters.</summary>
		float LineWidth(string line)
		{
			float ems = 0f;
			foreach (char c in line)
			{
				ems += c >= '\u2E80' ? 1f : 0.5f;
			}
			return ems * fontSize;
		}

		/// <summary>The widest line.</summary>
		public virtual float preferredWidth
		{
			get
			{
				float widest = 0f;
				foreach (var line in text.Split('\n'))
				{
					widest = Mathf.Max(widest, LineWidth(line));
				}
				return widest;
			}
		}

		/// <summary>One line per fontSize * lineSpacing; lines wider than the rect wrap.</summary>
		public virtual float preferredHeight
		{
			get
			{
				if (text.Length == 0)
				{
					return 0f;
				}
				RectTransform rt = rectTransform;
				float width = rt != null ? rt.rect.width : 0f;
				int lines = 0;
				foreach (var line in text.Split('\n'))
				{
					float lineWidth = LineWidth(line);
					lines += width > 0f && lineWidth > width ? Mathf.CeilToInt(lineWidth / width) : 1;
				}
				return lines * fontSize * lineSpacing;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		Sprite overrideValue;
		float fill = 1f;

		public Sprite sprite;

		/// <summary>The sprite shown: the override when one is set, else the sprite.</summary>
		public Sprite overrideSprite
		{
			get { return overrideValue != null ? overrideValue : sprite; }
			set { overrideValue = value; }
		}

		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }

		/// <summary>Sizes the rect to the shown sprite's pixel size.</summary>
		public override void SetNativeSize()
		{
			Sprite shown = overrideSprite;
			RectTransform rt = rectTransform;
			if (shown != null && rt != null)
			{
				rt.sizeDelta = new Vector2(shown.rect.width, shown.rect.height);
			}
		}
	}
}
