// Stand-in for the Unity engine (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds, WaitForSecondsRealtime, WaitUntil, WaitWhile, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation): the coroutine scheduler of MonoBehaviours and the Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal string m_MethodName;
		internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
		internal Coroutines.Wait m_Wait;
		internal double m_WaitUntil;
		internal object m_WaitObject;
		internal int m_YieldFrame;
		internal bool m_Done;
		internal List<Coroutine> m_Waiters;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	/// <summary>Waits in unscaled time; the same instance may be yielded again after it finished.</summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double m_WaitUntil = -1.0;

		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0.0)
				{
					m_WaitUntil = Time.s_RealTime + waitTime;
				}
				if (Time.s_RealTime < m_WaitUntil)
				{
					return true;
				}
				m_WaitUntil = -1.0;
				return false;
			}
		}

		public override void Reset()
		{
			m_WaitUntil = -1.0;
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_Predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return m_Predicate(); }
		}
	}

	/// <summary>An operation that finishes later; the stand-ins that run it call Finish.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		Action<AsyncOperation> m_Completed;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public float progress
		{
			get { return m_Progress; }
		}

		public int priority { get; set; }

		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (m_IsDone)
				{
					value(this);
				}
				else
				{
					m_Completed += value;
				}
			}
			remove { m_Completed -= value; }
		}

		internal void Finish()
		{
			if (m_IsDone)
			{
				return;
			}
			m_IsDone = true;
			m_Progress = 1f;
			Action<AsyncOperation> handler = m_Completed;
			m_Completed = null;
			if (handler != null)
			{
				handler(this);
			}
		}
	}

	internal static class Coroutines
	{
		internal enum Wait { None, Frame, Seconds, FixedUpdate, EndOfFrame, Coroutine, Async }

		static List<Coroutine> s_All = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			// A null routine gives null here, whereas Unity's StartCoroutine throws a
			// NullReferenceException for it.
			if (routine == null)
			{
				return null;
			}
			if ((object)owner == null || owner.m_Destroyed || owner.m_Dying || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + (owner == null ? "null" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_MethodName = methodName;
			co.m_Stack.Add(routine);
			lock (Engine.Sync)
			{
				s_All.Add(co);
			}
			Advance(co);
			return co;
		}

		/// <summary>Runs the coroutine until its next wait or its end.</summary>
		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack[co.m_Stack.Count - 1];
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_Done)
				{
					return;
				}
				if (!moved)
				{
					co.m_Stack.RemoveAt(co.m_Stack.Count - 1);
					if (co.m_Stack.Count == 0)
					{
						Finish(co);
						return;
					}
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					co.m_Stack.Add(nested);
					continue;
				}
				co.m_YieldFrame = Time.s_FrameCount;
				co.m_WaitObject = null;
				if (y is WaitForSeconds)
				{
					co.m_Wait = Wait.Seconds;
					co.m_WaitUntil = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
				}
				else if (y is WaitForFixedUpdate)
				{
					co.m_Wait = Wait.FixedUpdate;
				}
				else if (y is WaitForEndOfFrame)
				{
					co.m_Wait = Wait.EndOfFrame;
				}
				else if (y is Coroutine && !((Coroutine)y).m_Done)
				{
					Coroutine child = (Coroutine)y;
					co.m_Wait = Wait.Coroutine;
					co.m_WaitObject = child;
					if (child.m_Waiters == null)
					{
						child.m_Waiters = new List<Coroutine>();
					}
					child.m_Waiters.Add(co);
				}
				else if (y is AsyncOperation && !((AsyncOperation)y).isDone)
				{
					co.m_Wait = Wait.Async;
					co.m_WaitObject = y;
				}
				else
				{
					co.m_Wait = Wait.Frame;
				}
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			co.m_Stack.Clear();
			List<Coroutine> waiters = co.m_Waiters;
			co.m_Waiters = null;
			if (waiters != null)
			{
				foreach (Coroutine w in waiters)
				{
					if (!w.m_Done && w.m_Wait == Wait.Coroutine && w.m_WaitObject == co)
					{
						w.m_Wait = Wait.None;
						Advance(w);
					}
				}
			}
		}

		/// <summary>Resumes the coroutines whose wait of this kind is over (one pass over a snapshot).</summary>
		internal static void Resume(Wait phase)
		{
			Coroutine[] snapshot;
			lock (Engine.Sync)
			{
				s_All.RemoveAll(c => c.m_Done);
				snapshot = s_All.ToArray();
			}
			foreach (Coroutine co in snapshot)
			{
				if (co.m_Done)
				{
					continue;
				}
				bool ready = false;
				switch (co.m_Wait)
				{
					case Wait.Frame:
						ready = phase == Wait.Frame && Time.s_FrameCount > co.m_YieldFrame;
						break;
					case Wait.Seconds:
						ready = phase == Wait.Frame && Time.s_FrameCount > co.m_YieldFrame && Time.s_Time >= co.m_WaitUntil;
						break;
					case Wait.Async:
						ready = phase == Wait.Frame && ((AsyncOperation)co.m_WaitObject).isDone;
						break;
					case Wait.FixedUpdate:
					case Wait.EndOfFrame:
						ready = phase == co.m_Wait;
						break;
				}
				if (ready)
				{
					co.m_Wait = Wait.None;
					Advance(co);
				}
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
		{
			lock (Engine.Sync)
			{
				foreach (Coroutine co in s_All)
				{
					if (co.m_Done || (object)co.m_Owner != owner)
					{
						continue;
					}
					if ((routine != null && co.m_Stack.Count > 0 && co.m_Stack[0] == routine) ||
						(coroutine != null && co == coroutine) ||
						(methodName != null && co.m_MethodName == methodName))
					{
						co.m_Done = true;
						co.m_Stack.Clear();
					}
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			lock (Engine.Sync)
			{
				foreach (Coroutine co in s_All)
				{
					if ((object)co.m_Owner == owner && !co.m_Done)
					{
						co.m_Done = true;
						co.m_Stack.Clear();
					}
				}
			}
		}

		internal static void Clear()
		{
			lock (Engine.Sync)
			{
				foreach (Coroutine co in s_All)
				{
					co.m_Done = true;
				}
				s_All = new List<Coroutine>();
			}
		}
	}

	/// <summary>Invoke / InvokeRepeating timers (scaled time), run after Update.</summary>
	internal static class Invokes
	{
		sealed class Entry
		{
			internal MonoBehaviour owner;
			internal string name;
			internal double due;
			internal float repeat;
			internal bool cancelled;
		}

		static readonly List<Entry> s_Entries = new List<Entry>();

		internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			if (Messages.FindByName(owner.GetType(), methodName) == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			lock (Engine.Sync)
			{
				s_Entries.Add(new Entry { owner = owner, name = methodName, due = Time.s_Time + Math.Max(0f, time), repeat = repeatRate });
			}
		}

		internal static void Cancel(MonoBehaviour owner, string methodName)
		{
			lock (Engine.Sync)
			{
				foreach (Entry e in s_Entries)
				{
					if ((object)e.owner == owner && (methodName == null || e.name == methodName))
					{
						e.cancelled = true;
					}
				}
				s_Entries.RemoveAll(e => e.cancelled);
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			lock (Engine.Sync)
			{
				foreach (Entry e in s_Entries)
				{
					if (!e.cancelled && (object)e.owner == owner && (methodName == null || e.name == methodName))
					{
						return true;
					}
				}
			}
			return false;
		}

		internal static void Run()
		{
			Entry[] snapshot;
			lock (Engine.Sync)
			{
				snapshot = s_Entries.ToArray();
			}
			foreach (Entry e in snapshot)
			{
				if (e.cancelled || e.due > Time.s_Time)
				{
					continue;
				}
				if (e.owner.m_Destroyed)
				{
					e.cancelled = true;
					continue;
				}
				if (e.repeat > 0f)
				{
					e.due += e.repeat;
				}
				else
				{
					e.cancelled = true;
				}
				object ignored;
				Messages.CallByName(e.owner, e.name, null, out ignored);
			}
			lock (Engine.Sync)
			{
				s_Entries.RemoveAll(e => e.cancelled);
			}
		}

		internal static void Clear()
		{
			lock (Engine.Sync)
			{
				s_Entries.Clear();
			}
		}
	}
}
