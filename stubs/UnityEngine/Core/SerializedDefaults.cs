// Stand-in for the Unity engine (not Unity API): what Unity's deserializer gives a newly added component or a
// new ScriptableObject of the project's types: a serialized field left null by its initializer reads as an empty
// string, an empty array or list, or a new instance of a [Serializable] class (filled the same way).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedDefaults
	{
		static readonly Assembly s_StubAssembly = typeof(Object).Assembly;

		internal static void Fill(object target, int depth = 0)
		{
			if (target == null || depth > 7)
			{
				return;
			}
			for (Type t = target.GetType(); t != null && t != typeof(object) && t.Assembly != s_StubAssembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.GetValue(target) != null)
					{
						continue;
					}
					object value = Make(f.FieldType, depth);
					if (value != null)
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		static object Make(Type t, int depth)
		{
			if (t == typeof(string))
			{
				return string.Empty;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(t);
			}
			if (t.IsValueType || t.IsAbstract || t.IsInterface || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)
				|| typeof(IDictionary).IsAssignableFrom(t) || (t.Attributes & TypeAttributes.Serializable) == 0 || t.IsGenericTypeDefinition
				|| t.Assembly == s_StubAssembly || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				return null;
			}
			object instance = Activator.CreateInstance(t, true);
			Fill(instance, depth + 1);
			return instance;
		}
	}
}
