// Stand-in for the Unity engine (script message dispatch): finds Awake, Start, Update and the other messages by name through reflection, private and inherited, and calls methods by name for Invoke and StartCoroutine(string). Not Unity API.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Unity also sends messages that take an argument, such as OnCollisionEnter or
	/// OnApplicationPause; this set looks up only the nine parameterless ones named here.
	/// </summary>
	internal sealed class MessageSet
	{
		internal MethodInfo Awake;
		internal MethodInfo OnEnable;
		internal MethodInfo Start;
		internal MethodInfo Update;
		internal MethodInfo LateUpdate;
		internal MethodInfo FixedUpdate;
		internal MethodInfo OnDisable;
		internal MethodInfo OnDestroy;
		internal MethodInfo OnApplicationQuit;
		internal int Order;

		internal bool HasLoopMessage
		{
			get { return Start != null || Update != null || LateUpdate != null || FixedUpdate != null; }
		}
	}

	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly ConcurrentDictionary<Type, MessageSet> s_Sets = new ConcurrentDictionary<Type, MessageSet>();
		static readonly ConcurrentDictionary<Tuple<Type, string>, MethodInfo> s_ByName = new ConcurrentDictionary<Tuple<Type, string>, MethodInfo>();

		internal static MessageSet For(Type type)
		{
			return s_Sets.GetOrAdd(type, Build);
		}

		static MessageSet Build(Type type)
		{
			MessageSet set = new MessageSet();
			set.Awake = FindParameterless(type, "Awake");
			set.OnEnable = FindParameterless(type, "OnEnable");
			set.Start = FindParameterless(type, "Start");
			set.Update = FindParameterless(type, "Update");
			set.LateUpdate = FindParameterless(type, "LateUpdate");
			set.FixedUpdate = FindParameterless(type, "FixedUpdate");
			set.OnDisable = FindParameterless(type, "OnDisable");
			set.OnDestroy = FindParameterless(type, "OnDestroy");
			set.OnApplicationQuit = FindParameterless(type, "OnApplicationQuit");
			DefaultExecutionOrder order = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
			set.Order = order == null ? 0 : order.order;
			return set;
		}

		/// <summary>The most derived instance method of that name without parameters, at any access level.</summary>
		static MethodInfo FindParameterless(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name == name && m.GetParameters().Length == 0 && !m.IsAbstract && !m.ContainsGenericParameters)
					{
						return m;
					}
				}
			}
			return null;
		}

		/// <summary>A method of that name taking no argument or one, for calls by name.</summary>
		internal static MethodInfo FindByName(Type type, string name)
		{
			return s_ByName.GetOrAdd(Tuple.Create(type, name), key =>
			{
				for (Type t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Flags))
					{
						if (m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
						{
							return m;
						}
					}
				}
				return null;
			});
		}

		internal static object Send(object target, MethodInfo method)
		{
			if (method == null)
			{
				return null;
			}
			return Call(target, method, null);
		}

		internal static object Call(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return null;
		}

		internal static void LogException(Exception e)
		{
			Debug.LogException(e);
		}

		/// <summary>Calls a method by name with an optional argument; false when there is none.</summary>
		internal static bool CallByName(object target, string methodName, object value, out object result)
		{
			result = null;
			MethodInfo m = FindByName(target.GetType(), methodName);
			if (m == null)
			{
				return false;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			result = Call(target, m, args);
			return true;
		}

		internal static IEnumerator CallCoroutineByName(MonoBehaviour target, string methodName, object value)
		{
			object result;
			if (!CallByName(target, methodName, value, out result))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + target.GetType().Name);
				return null;
			}
			return result as IEnumerator;
		}
	}
}
