// Stand-in for the Unity engine (UnityEngine.Events: UnityEvent, UnityEvent<T...>, UnityAction...): events that call their runtime listeners in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>
		/// Only runtime listeners are kept, and they are not serialized; Unity's events also hold
		/// persistent listeners set in the Inspector and call them on Invoke, and this stub has no
		/// such listeners.
		/// </summary>
		[NonSerialized]
		internal List<Delegate> m_Listeners = new List<Delegate>();

		internal void Add(Delegate d)
		{
			if (d != null)
			{
				Listeners.Add(d);
			}
		}

		internal void Remove(Delegate d)
		{
			List<Delegate> list = Listeners;
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (Equals(list[i], d))
				{
					list.RemoveAt(i);
				}
			}
		}

		internal Delegate[] Snapshot()
		{
			return Listeners.ToArray();
		}

		List<Delegate> Listeners
		{
			get
			{
				if (m_Listeners == null)
				{
					m_Listeners = new List<Delegate>();
				}
				return m_Listeners;
			}
		}

		public void RemoveAllListeners()
		{
			Listeners.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }

		public void Invoke()
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction)d)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction<T0>)d)(arg0);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction<T0, T1>)d)(arg0, arg1);
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
			}
		}
	}
}
