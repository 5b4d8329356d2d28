// Stand-in for the Unity engine (UnityEngine.GameObject): a named holder of components with a Transform, tag, layer, active flag and scene, plus the static Find helpers.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal SceneData m_Scene;
		internal long m_Sequence;
		string m_Tag = "Untagged";
		int m_Layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.RegisterGameObject(this);
			Engine.AttachTransform(this, new Transform());
			if (components != null)
			{
				foreach (Type t in components)
				{
					AddComponent(t);
				}
			}
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public string tag
		{
			get { return m_Tag; }
			// Any tag string is accepted, and null or empty becomes "Untagged"; Unity throws for a
			// tag that is not defined in the Tag Manager.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored; Unity accepts only layers 0 to 31 and logs an error otherwise.
			set { m_Layer = value; }
		}

		public Scene scene
		{
			get
			{
				SceneData data = RootScene;
				return data == null ? default(Scene) : new Scene(data.handle);
			}
		}

		internal SceneData RootScene
		{
			get
			{
				Transform t = m_Transform;
				while ((object)t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t.m_GameObject.m_Scene;
			}
		}

		public bool CompareTag(string tag)
		{
			// An undefined tag just gives false here, while Unity also logs an error.
			return m_Tag == tag;
		}

		public void SetActive(bool value)
		{
			// A destroyed object silently ignores the call here, where Unity throws a
			// MissingReferenceException.
			if (m_Destroyed || m_ActiveSelf == value)
			{
				return;
			}
			m_ActiveSelf = value;
			Engine.RefreshHierarchy(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < m_Components.Count; i++)
			{
				Component c = m_Components[i];
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			CollectComponents(typeof(T), list);
			return list.ToArray();
		}

		internal void CollectComponents<T>(Type type, List<T> into)
		{
			for (int i = 0; i < m_Components.Count; i++)
			{
				Component c = m_Components[i];
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					into.Add((T)(object)c);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				Component c = GetComponent(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				Component c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(typeof(T), includeInactive, list);
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		internal void CollectInChildren<T>(Type type, bool includeInactive, List<T> into)
		{
			if (includeInactive || activeInHierarchy)
			{
				CollectComponents(type, into);
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CollectInChildren(type, includeInactive, into);
			}
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (go.activeInHierarchy)
				{
					Component c = go.GetComponent(type);
					if ((object)c != null)
					{
						return c;
					}
				}
			}
			return null;
		}

		// ---- static find ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			if (name.IndexOf('/') >= 0)
			{
				bool rooted = name[0] == '/';
				string path = rooted ? name.Substring(1) : name;
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.LiveGameObjects())
				{
					if (go.m_Name != first || !go.activeInHierarchy || (rooted && (object)go.m_Transform.m_Parent != null))
					{
						continue;
					}
					if (slash < 0)
					{
						return go;
					}
					Transform found = go.m_Transform.Find(path.Substring(slash + 1));
					if ((object)found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
				}
				return null;
			}
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (go.m_Name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag just returns null here; Unity throws for it.
			foreach (GameObject go in Engine.LiveGameObjects())
			{
				if (go.m_Tag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}
	}
}
