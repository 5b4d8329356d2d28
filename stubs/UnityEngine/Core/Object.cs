// Stand-in for the Unity engine (UnityEngine.Object): base of every engine object, with the "destroyed means null" comparisons, names and ids, and the static create/destroy/find entry points.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		internal int m_InstanceID;
		internal bool m_Destroyed;
		internal bool m_DestroyPending;
		internal bool m_Dying;
		internal string m_Name = "";

		public Object()
		{
			m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceID);
		}

		/// <summary>A memberwise copy with its own id (Instantiate of plain assets such as materials).</summary>
		internal Object CloneShallow()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceID);
			copy.m_Destroyed = false;
			copy.m_DestroyPending = false;
			copy.m_Dying = false;
			return copy;
		}

		public string name
		{
			get
			{
				Component c = this as Component;
				if ((object)c != null && (object)c.m_GameObject != null)
				{
					return c.m_GameObject.m_Name;
				}
				return m_Name;
			}
			set
			{
				Component c = this as Component;
				if ((object)c != null && (object)c.m_GameObject != null)
				{
					c.m_GameObject.m_Name = value ?? "";
					return;
				}
				m_Name = value ?? "";
			}
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null)
			{
				return false;
			}
			return CompareBaseObjects(this, o);
		}

		public override string ToString()
		{
			if (m_Destroyed)
			{
				return "null";
			}
			return name + " (" + GetType().FullName + ")";
		}

		static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsNull = (object)lhs == null || lhs.m_Destroyed;
			bool rhsNull = (object)rhs == null || rhs.m_Destroyed;
			if (lhsNull || rhsNull)
			{
				return lhsNull && rhsNull;
			}
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareBaseObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareBaseObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return (object)exists != null && !exists.m_Destroyed;
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Clone(original, null, false, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return ObjectCloner.Clone(original, parent, false, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			return ObjectCloner.Clone(original, parent, worldPositionStays, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.Clone(original, null, true, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return ObjectCloner.Clone(original, parent, true, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Engine.DestroyDeferred(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.DestroyDeferred(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		/// <summary>
		/// The flag is ignored and the object is always destroyed; Unity refuses to destroy an
		/// asset unless this argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Engine.DontDestroyOnLoad(target);
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Engine.FindObjects(type, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = Engine.FindObjects(typeof(T), false);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindObjects(type, false).ToArray();
		}
	}
}
