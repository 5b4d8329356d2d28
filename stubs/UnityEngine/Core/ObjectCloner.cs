// Stand-in for the Unity engine (Object.Instantiate): deep copy of a GameObject hierarchy or of an asset, copying fields the way Unity's serializer does and pointing references inside the copy at the copy. Not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_StubAssembly = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null || original.m_Destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject;
			if ((object)sourceGo == null && original is Component)
			{
				sourceGo = ((Component)original).m_GameObject;
			}
			if ((object)sourceGo != null)
			{
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				GameObject clone = CloneHierarchy(sourceGo, map);
				clone.name = sourceGo.name + "(Clone)";
				Transform src = sourceGo.m_Transform;
				Transform t = clone.m_Transform;
				if ((object)parent != null)
				{
					t.SetParentRaw(parent);
					if (setPose)
					{
						t.position = position;
						t.rotation = rotation;
					}
					else if (worldPositionStays)
					{
						t.position = src.position;
						t.rotation = src.rotation;
						t.localScale = Divide(src.lossyScale, parent.lossyScale);
					}
				}
				else if (setPose)
				{
					t.localPosition = position;
					t.localRotation = rotation;
				}
				else if ((object)src.m_Parent != null)
				{
					t.localPosition = src.position;
					t.localRotation = src.rotation;
					t.localScale = src.lossyScale;
				}
				Engine.RefreshHierarchy(clone);
				return (Object)map[original];
			}
			ScriptableObject so = original as ScriptableObject;
			if ((object)so != null)
			{
				ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				map[so] = copy;
				CopyFields(so, copy, map, 0);
				copy.name = so.name + "(Clone)";
				Engine.StartScriptableObject(copy);
				return copy;
			}
			Object shallow = original.CloneShallow();
			shallow.name = original.name + "(Clone)";
			return shallow;
		}

		static Vector3 Divide(Vector3 v, Vector3 s)
		{
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}

		/// <summary>Creates the objects and components of the copy (no messages yet), then copies the component fields.</summary>
		static GameObject CloneHierarchy(GameObject root, Dictionary<object, object> map)
		{
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CreateCopies(root, null, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				CopyFields(pair.Key, pair.Value, map, 0);
			}
			return clone;
		}

		static GameObject CreateCopies(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name);
			map[source] = go;
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			Transform srcT = source.m_Transform;
			RectTransform srcRect = srcT as RectTransform;
			if ((object)srcRect != null)
			{
				Engine.AddComponent(go, typeof(RectTransform));
				CopyFields(srcRect, go.m_Transform, map, 0);
			}
			Transform t = go.m_Transform;
			t.CopyLocalFrom(srcT);
			map[srcT] = t;
			if ((object)parent != null)
			{
				t.SetParentRaw(parent);
			}
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				Behaviour b = copy as Behaviour;
				if ((object)b != null)
				{
					b.m_Enabled = ((Behaviour)c).m_Enabled;
				}
				Engine.AttachComponent(go, copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in srcT.m_Children)
			{
				CreateCopies(child.m_GameObject, t, map, pairs);
			}
			return go;
		}

		/// <summary>Copies the serialized fields of every class level below the engine's own base classes.</summary>
		internal static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			for (Type t = source.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool stub = t.Assembly == s_StubAssembly;
				foreach (FieldInfo f in t.GetFields(FieldFlags))
				{
					if (!IsCopied(f, stub))
					{
						continue;
					}
					object value = f.GetValue(source);
					f.SetValue(target, CopyValue(value, map, depth + 1));
				}
			}
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(ValueType);
		}

		/// <summary>Fields of the project's types follow Unity's rules (public or [SerializeField], of a serializable type, not [NonSerialized]); the stand-ins' own types count every such field as serialized whatever its access, so their settings travel with the copy while runtime state (sets, dictionaries, helper objects) starts fresh.</summary>
		static bool IsCopied(FieldInfo f, bool stub)
		{
			if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
			{
				return false;
			}
			if (!stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			return IsSerializable(f.FieldType, 0);
		}

		static bool IsSerializable(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return depth == 0 && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), 1);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return depth == 0 && IsSerializable(t.GetGenericArguments()[0], 1);
			}
			if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t))
			{
				return false;
			}
			if (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))
			{
				return true;
			}
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(IDictionary).IsAssignableFrom(t);
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			// A null field value stays null in the copy. Unity's deserializer would instead turn a
			// null string, array, list or plain [Serializable] class field into an empty string,
			// an empty array or list, or a new instance.
			if (value == null)
			{
				return null;
			}
			Object obj = value as Object;
			if ((object)obj != null)
			{
				object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || depth > 10)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in source)
				{
					copy.Add(CopyValue(item, map, depth + 1));
				}
				return copy;
			}
			if (t.IsValueType)
			{
				if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal))
				{
					return value;
				}
				object boxed = value;
				CopyFields(value, boxed, map, depth);
				return boxed;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(value, copy, map, depth);
				return copy;
			}
			return value;
		}
	}
}
