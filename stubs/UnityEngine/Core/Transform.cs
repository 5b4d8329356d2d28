// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): local position/rotation/scale with world values computed through the parent chain, the child list and sibling order, and the rectangle values of UI transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		internal void CopyLocalFrom(Transform other)
		{
			m_LocalPosition = other.m_LocalPosition;
			m_LocalRotation = other.m_LocalRotation;
			m_LocalScale = other.m_LocalScale;
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_LocalRotation * Vector3.Scale(m_LocalScale, position) + m_LocalPosition;
			return (object)m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			return DivideScale(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		static Vector3 DivideScale(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-12f)
			{
				rotation = Quaternion.LookRotation(dir, worldUp);
			}
		}

		public void Rotate(Vector3 eulers)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		public void Translate(Vector3 translation)
		{
			position = position + TransformDirection(translation);
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent == (object)m_Parent)
			{
				return;
			}
			for (Transform t = parent; (object)t != null; t = t.m_Parent)
			{
				if ((object)t == this)
				{
					Debug.LogError("Transform.SetParent: the new parent is a child of " + name);
					return;
				}
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			SetParentRaw(parent);
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				m_LocalScale = (object)m_Parent == null ? worldScale : DivideScale(worldScale, m_Parent.lossyScale);
			}
			Engine.RefreshHierarchy(m_GameObject);
		}

		/// <summary>Links the transform under a new parent (or makes it a root of its old root's scene) without touching the local values or sending messages.</summary>
		internal void SetParentRaw(Transform parent)
		{
			if ((object)m_Parent != null)
			{
				m_GameObject.m_Scene = m_GameObject.RootScene;
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = parent;
			if ((object)parent != null)
			{
				parent.m_Children.Add(this);
			}
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		public Transform Find(string n)
		{
			if (n == null)
			{
				return null;
			}
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public int GetSiblingIndex()
		{
			return (object)m_Parent == null ? Engine.RootSiblingIndex(m_GameObject) : m_Parent.m_Children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here, although GetSiblingIndex reports an index for
			// it. Unity reorders the root objects of the scene.
			if ((object)m_Parent == null)
			{
				return;
			}
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}
	}

	public sealed class RectTransform : Transform
	{
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set
			{
				// Unity keeps the rectangle in place and moves the pivot point inside it.
				Vector2 size = rect.size;
				Vector2 delta = value - m_Pivot;
				m_Pivot = value;
				Vector3 lp = localPosition;
				localPosition = lp + localRotation * Vector3.Scale(localScale, new Vector3(delta.x * size.x, delta.y * size.y, 0f));
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 parentSize = ParentSize();
				float w = m_SizeDelta.x + parentSize.x * (m_AnchorMax.x - m_AnchorMin.x);
				float h = m_SizeDelta.y + parentSize.y * (m_AnchorMax.y - m_AnchorMin.y);
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 a = anchoredPosition3D;
				return new Vector2(a.x, a.y);
			}
			set
			{
				Vector3 a = anchoredPosition3D;
				anchoredPosition3D = new Vector3(value.x, value.y, a.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				Vector2 r = AnchorReference();
				Vector3 lp = localPosition;
				return new Vector3(lp.x - r.x, lp.y - r.y, lp.z);
			}
			set
			{
				Vector2 r = AnchorReference();
				localPosition = new Vector3(value.x + r.x, value.y + r.y, value.z);
			}
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}

		Vector2 ParentSize()
		{
			RectTransform p = m_Parent as RectTransform;
			return (object)p == null ? Vector2.zero : p.rect.size;
		}

		/// <summary>The point the anchors refer to, in the parent's local space.</summary>
		Vector2 AnchorReference()
		{
			RectTransform p = m_Parent as RectTransform;
			if ((object)p == null)
			{
				return Vector2.zero;
			}
			Rect pr = p.rect;
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(pr.xMin + pr.width * ax, pr.yMin + pr.height * ay);
		}
	}
}
