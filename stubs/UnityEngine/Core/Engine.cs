// Stand-in for the Unity engine (the native side of UnityEngine.Object): the registry of live objects, the lifecycle (Awake, OnEnable, Start, OnDisable, OnDestroy), destroying, and the frame loop that sends Update, LateUpdate and FixedUpdate. Not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly object Sync = new object();
		static long s_Sequence;
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<Object> s_OtherObjects = new List<Object>();
		static readonly List<Component> s_Scripted = new List<Component>();
		static bool s_ScriptedDirty;
		static List<Component> s_PendingStart = new List<Component>();
		static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();

		// ---- registry ----

		internal static long NextSequence()
		{
			return System.Threading.Interlocked.Increment(ref s_Sequence);
		}

		internal static void RegisterGameObject(GameObject go)
		{
			go.m_Sequence = NextSequence();
			go.m_Scene = SceneRegistry.SceneForNewObject();
			lock (Sync)
			{
				s_GameObjects.Add(go);
			}
		}

		internal static void RegisterObject(Object obj)
		{
			lock (Sync)
			{
				s_OtherObjects.Add(obj);
			}
		}

		internal static void AttachTransform(GameObject go, Transform t)
		{
			t.m_GameObject = go;
			t.m_Sequence = NextSequence();
			go.m_Transform = t;
			go.m_Components.Insert(0, t);
		}

		/// <summary>Adds a component without any message (the caller refreshes the lifecycle later).</summary>
		internal static void AttachComponent(GameObject go, Component c)
		{
			c.m_GameObject = go;
			c.m_Sequence = NextSequence();
			go.m_Components.Add(c);
			if (Messages.For(c.GetType()).HasLoopMessage)
			{
				lock (Sync)
				{
					InsertScripted(c);
				}
			}
		}

		static void InsertScripted(Component c)
		{
			int order = Messages.For(c.GetType()).Order;
			int lo = 0;
			int hi = s_Scripted.Count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				Component m = s_Scripted[mid];
				int mo = Messages.For(m.GetType()).Order;
				if (mo < order || (mo == order && m.m_Sequence < c.m_Sequence))
				{
					lo = mid + 1;
				}
				else
				{
					hi = mid;
				}
			}
			s_Scripted.Insert(lo, c);
		}

		internal static List<GameObject> LiveGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			lock (Sync)
			{
				foreach (GameObject go in s_GameObjects)
				{
					if (!go.m_Destroyed && IsLive(go))
					{
						list.Add(go);
					}
				}
			}
			return list;
		}

		/// <summary>Whether the object sits in a loaded scene (not in the prefab space, not in a scene still being built).</summary>
		internal static bool IsLive(GameObject go)
		{
			SceneData s = go.RootScene;
			return s != null && s.isLoaded && !go.m_Destroyed;
		}

		internal static int RootSiblingIndex(GameObject go)
		{
			SceneData scene = go.m_Scene;
			int index = 0;
			lock (Sync)
			{
				foreach (GameObject other in s_GameObjects)
				{
					if ((object)other == go)
					{
						return index;
					}
					if (!other.m_Destroyed && (object)other.m_Transform.m_Parent == null && other.m_Scene == scene)
					{
						index++;
					}
				}
			}
			return index;
		}

		internal static List<GameObject> RootsOf(SceneData scene)
		{
			List<GameObject> list = new List<GameObject>();
			lock (Sync)
			{
				foreach (GameObject go in s_GameObjects)
				{
					if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && go.m_Scene == scene)
					{
						list.Add(go);
					}
				}
			}
			return list;
		}

		internal static List<Object> FindObjects(Type type, bool firstOnly)
		{
			List<Object> result = new List<Object>();
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in LiveGameObjects())
				{
					if (go.activeInHierarchy && !go.m_DestroyPending)
					{
						result.Add(go);
						if (firstOnly)
						{
							return result;
						}
					}
				}
				return result;
			}
			if (type.IsInterface || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
			{
				foreach (GameObject go in LiveGameObjects())
				{
					if (!go.activeInHierarchy || go.m_DestroyPending)
					{
						continue;
					}
					foreach (Component c in go.m_Components.ToArray())
					{
						if (!c.m_Destroyed && !c.m_DestroyPending && type.IsInstanceOfType(c))
						{
							result.Add(c);
							if (firstOnly)
							{
								return result;
							}
						}
					}
				}
			}
			if (!typeof(Component).IsAssignableFrom(type))
			{
				lock (Sync)
				{
					foreach (Object o in s_OtherObjects)
					{
						if (!o.m_Destroyed && !o.m_DestroyPending && type.IsInstanceOfType(o))
						{
							result.Add(o);
							if (firstOnly)
							{
								return result;
							}
						}
					}
				}
			}
			return result;
		}

		// ---- components ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.m_Destroyed || type == null)
			{
				return null;
			}
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " is not a component type that can be added");
				return null;
			}
			if (type == typeof(Transform))
			{
				return go.m_Transform;
			}
			if (type == typeof(RectTransform))
			{
				return MakeRectTransform(go);
			}
			foreach (RequireComponent req in (RequireComponent[])Attribute.GetCustomAttributes(type, typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && !t.IsAbstract && (object)go.GetComponent(t) == null)
					{
						AddComponent(go, t);
					}
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			SerializedDefaults.Fill(c);
			AttachComponent(go, c);
			RefreshComponent(c);
			return c;
		}

		static RectTransform MakeRectTransform(GameObject go)
		{
			Transform old = go.m_Transform;
			RectTransform rt = old as RectTransform;
			if ((object)rt != null)
			{
				return rt;
			}
			rt = new RectTransform();
			rt.m_GameObject = go;
			rt.m_Sequence = old.m_Sequence;
			rt.CopyLocalFrom(old);
			rt.m_Parent = old.m_Parent;
			if ((object)old.m_Parent != null)
			{
				List<Transform> siblings = old.m_Parent.m_Children;
				siblings[siblings.IndexOf(old)] = rt;
			}
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = rt;
				rt.m_Children.Add(child);
			}
			old.m_Children.Clear();
			old.m_Parent = null;
			old.m_Destroyed = true;
			go.m_Components[go.m_Components.IndexOf(old)] = rt;
			go.m_Transform = rt;
			return rt;
		}

		// ---- lifecycle ----

		/// <summary>Brings one component's Awake/OnEnable/OnDisable state in line with its object's state.</summary>
		internal static void RefreshComponent(Component c)
		{
			if (c.m_Destroyed || c.m_Dying || c is Transform)
			{
				return;
			}
			GameObject go = c.m_GameObject;
			bool live = IsLive(go) && go.activeInHierarchy;
			if (live && !c.m_Awoken)
			{
				c.m_Awoken = true;
				Messages.Send(c, Messages.For(c.GetType()).Awake);
				if (c.m_Destroyed || c.m_Dying)
				{
					return;
				}
				live = IsLive(go) && go.activeInHierarchy;
			}
			bool want = live && c.SelfEnabled;
			if (want && !c.m_EnabledState)
			{
				c.m_EnabledState = true;
				MessageSet set = Messages.For(c.GetType());
				if (!c.m_Started)
				{
					if (set.Start == null)
					{
						c.m_Started = true;
					}
					else
					{
						lock (Sync)
						{
							s_PendingStart.Add(c);
						}
					}
				}
				Messages.Send(c, set.OnEnable);
			}
			else if (!want && c.m_EnabledState)
			{
				c.m_EnabledState = false;
				Messages.Send(c, Messages.For(c.GetType()).OnDisable);
			}
			if (!live && c is MonoBehaviour)
			{
				Coroutines.StopAll((MonoBehaviour)c);
			}
		}

		/// <summary>Refreshes every component of a hierarchy after its active state, parent or scene changed.</summary>
		internal static void RefreshHierarchy(GameObject root)
		{
			if (root.m_Destroyed)
			{
				return;
			}
			foreach (Component c in root.m_Components.ToArray())
			{
				RefreshComponent(c);
			}
			foreach (Transform child in root.m_Transform.m_Children.ToArray())
			{
				RefreshHierarchy(child.m_GameObject);
			}
		}

		/// <summary>Wakes every object of a scene that just finished building, in execution order.</summary>
		internal static void RefreshScene(SceneData scene)
		{
			List<Component> all = new List<Component>();
			foreach (GameObject root in RootsOf(scene))
			{
				root.CollectInChildren(typeof(Component), true, all);
			}
			Dictionary<Component, int> position = new Dictionary<Component, int>();
			for (int i = 0; i < all.Count; i++)
			{
				position[all[i]] = i;
			}
			List<Component> sorted = new List<Component>(all);
			sorted.Sort((a, b) =>
			{
				int oa = Messages.For(a.GetType()).Order;
				int ob = Messages.For(b.GetType()).Order;
				return oa != ob ? oa.CompareTo(ob) : position[a].CompareTo(position[b]);
			});
			foreach (Component c in sorted)
			{
				RefreshComponent(c);
			}
		}

		internal static void StartScriptableObject(ScriptableObject so)
		{
			MessageSet set = Messages.For(so.GetType());
			Messages.Send(so, set.Awake);
			if (!so.m_Destroyed && !so.m_EnabledState)
			{
				so.m_EnabledState = true;
				Messages.Send(so, set.OnEnable);
			}
		}

		// ---- destroy ----

		internal static void DestroyDeferred(Object obj, float delay)
		{
			if ((object)obj == null || obj.m_Destroyed)
			{
				return;
			}
			if (delay <= 0f)
			{
				obj.m_DestroyPending = true;
			}
			lock (Sync)
			{
				s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, delay <= 0f ? double.MinValue : Time.s_Time + delay));
			}
		}

		internal static void ProcessDestroyQueue()
		{
			List<Object> due = new List<Object>();
			lock (Sync)
			{
				for (int i = 0; i < s_DestroyQueue.Count; i++)
				{
					if (s_DestroyQueue[i].Value <= Time.s_Time)
					{
						due.Add(s_DestroyQueue[i].Key);
						s_DestroyQueue.RemoveAt(i);
						i--;
					}
				}
			}
			foreach (Object o in due)
			{
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed || obj.m_Dying)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the Transform of a GameObject is not allowed; destroy the GameObject instead.");
					return;
				}
				c.m_Dying = true;
				ShutDownComponent(c, true);
				FinishComponent(c);
				c.m_GameObject.m_Components.Remove(c);
				return;
			}
			obj.m_Dying = true;
			ScriptableObject so = obj as ScriptableObject;
			if ((object)so != null)
			{
				MessageSet set = Messages.For(so.GetType());
				if (so.m_EnabledState)
				{
					so.m_EnabledState = false;
					Messages.Send(so, set.OnDisable);
				}
				Messages.Send(so, set.OnDestroy);
			}
			obj.m_Destroyed = true;
			lock (Sync)
			{
				s_OtherObjects.Remove(obj);
			}
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			CollectTree(root, all);
			foreach (GameObject go in all)
			{
				go.m_Dying = true;
				foreach (Component c in go.m_Components)
				{
					c.m_Dying = true;
				}
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					ShutDownComponent(c, false);
				}
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c.m_Awoken)
					{
						Messages.Send(c, Messages.For(c.GetType()).OnDestroy);
					}
				}
			}
			if ((object)root.m_Transform.m_Parent != null)
			{
				root.m_Transform.SetParentRaw(null);
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components)
				{
					FinishComponent(c);
				}
				go.m_Destroyed = true;
			}
			lock (Sync)
			{
				s_GameObjects.RemoveAll(g => g.m_Destroyed);
			}
		}

		static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				CollectTree(child.m_GameObject, into);
			}
		}

		/// <summary>OnDisable and stopping coroutines (and OnDestroy when destroyed alone).</summary>
		static void ShutDownComponent(Component c, bool sendDestroy)
		{
			MessageSet set = Messages.For(c.GetType());
			if (c.m_EnabledState)
			{
				c.m_EnabledState = false;
				Messages.Send(c, set.OnDisable);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
			}
			if (sendDestroy && c.m_Awoken)
			{
				Messages.Send(c, set.OnDestroy);
			}
		}

		static void FinishComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
			}
			c.m_Destroyed = true;
			c.m_EnabledState = false;
			s_ScriptedDirty = true;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
			{
				go = ((Component)target).m_GameObject;
			}
			if ((object)go == null || go.m_Destroyed)
			{
				return;
			}
			// A child moves its whole root hierarchy into the persistent scene in this stub, while
			// Unity logs a warning that DontDestroyOnLoad only works for root GameObjects or
			// components on them.
			GameObject root = go.m_Transform.root.m_GameObject;
			root.m_Scene = SceneRegistry.DontDestroyScene;
			RefreshHierarchy(root);
		}

		// ---- the frame ----

		internal static void RunStarts()
		{
			while (true)
			{
				List<Component> pending;
				lock (Sync)
				{
					if (s_PendingStart.Count == 0)
					{
						return;
					}
					pending = s_PendingStart;
					s_PendingStart = new List<Component>();
				}
				pending.Sort(CompareOrder);
				// Destroyed before the pass (a duplicate singleton in its Awake): no Start, as in Unity; a Destroy during the pass waits for the frame's end.
				pending.RemoveAll(c => c.m_DestroyPending || c.m_GameObject.m_DestroyPending);
				foreach (Component c in pending)
				{
					if (c.m_Started || c.m_Destroyed || !c.m_EnabledState)
					{
						continue;
					}
					c.m_Started = true;
					object result = Messages.Send(c, Messages.For(c.GetType()).Start);
					IEnumerator routine = result as IEnumerator;
					if (routine != null && c is MonoBehaviour && !c.m_Destroyed)
					{
						Coroutines.Start((MonoBehaviour)c, routine, null);
					}
				}
			}
		}

		static int CompareOrder(Component a, Component b)
		{
			int oa = Messages.For(a.GetType()).Order;
			int ob = Messages.For(b.GetType()).Order;
			return oa != ob ? oa.CompareTo(ob) : a.m_Sequence.CompareTo(b.m_Sequence);
		}

		static Component[] ScriptedSnapshot()
		{
			lock (Sync)
			{
				if (s_ScriptedDirty)
				{
					s_Scripted.RemoveAll(c => c.m_Destroyed);
					s_ScriptedDirty = false;
				}
				return s_Scripted.ToArray();
			}
		}

		internal enum Phase { Update, LateUpdate, FixedUpdate }

		internal static void SendLoop(Phase phase)
		{
			// As in Unity, a behaviour enabled during the pass gets its first call on the next pass.
			foreach (Component c in System.Array.FindAll(ScriptedSnapshot(), s => s.m_EnabledState && s.m_Started))
			{
				if (c.m_Destroyed || !c.m_EnabledState || !c.m_Started)
				{
					continue;
				}
				MessageSet set = Messages.For(c.GetType());
				System.Reflection.MethodInfo m = phase == Phase.Update ? set.Update : phase == Phase.LateUpdate ? set.LateUpdate : set.FixedUpdate;
				if (m != null)
				{
					Messages.Send(c, m);
				}
			}
		}

		/// <summary>One whole frame of the player loop.</summary>
		internal static void RunFrame(float frameTime)
		{
			Time.BeginFrame(frameTime);
			SceneRegistry.ProcessOperations();
			PlayerLoopHooks.RaiseEarlyUpdate();
			RunStarts();
			while (Time.NextFixedStep())
			{
				RunStarts();
				SendLoop(Phase.FixedUpdate);
				PlayerLoopHooks.RaisePhysicsStep();
				Coroutines.Resume(Coroutines.Wait.FixedUpdate);
			}
			Time.EndFixedSteps();
			RunStarts();
			SendLoop(Phase.Update);
			Invokes.Run();
			Coroutines.Resume(Coroutines.Wait.Frame);
			PlayerLoopHooks.RaisePreLateUpdate();
			SendLoop(Phase.LateUpdate);
			ProcessDestroyQueue();
			Coroutines.Resume(Coroutines.Wait.EndOfFrame);
			ProcessDestroyQueue();
			PlayerLoopHooks.RaiseEndOfFrame();
		}

		internal static void SendApplicationQuit()
		{
			foreach (GameObject go in LiveGameObjects())
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MessageSet set = Messages.For(c.GetType());
					if (set.OnApplicationQuit != null && !c.m_Destroyed)
					{
						Messages.Send(c, set.OnApplicationQuit);
					}
				}
			}
		}

		/// <summary>Destroys every object, with OnDisable/OnDestroy, as Unity does when the player quits.</summary>
		internal static void DestroyAll()
		{
			List<GameObject> roots = new List<GameObject>();
			lock (Sync)
			{
				foreach (GameObject go in s_GameObjects)
				{
					if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
					{
						roots.Add(go);
					}
				}
			}
			foreach (GameObject go in roots)
			{
				DestroyNow(go);
			}
			List<Object> others;
			lock (Sync)
			{
				others = new List<Object>(s_OtherObjects);
			}
			foreach (Object o in others)
			{
				DestroyNow(o);
			}
		}

		/// <summary>Destroys everything (with OnDisable/OnDestroy) and forgets all state.</summary>
		internal static void Reset()
		{
			DestroyAll();
			lock (Sync)
			{
				foreach (Object o in s_OtherObjects)
				{
					o.m_Destroyed = true;
				}
				s_GameObjects.Clear();
				s_OtherObjects.Clear();
				s_Scripted.Clear();
				s_PendingStart.Clear();
				s_DestroyQueue.Clear();
				s_ScriptedDirty = false;
			}
			Coroutines.Clear();
			Invokes.Clear();
		}
	}
}
