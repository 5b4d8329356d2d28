// Stand-in for the PlayMaker asset (HutongGames.PlayMaker): a finite state machine of named states holding actions.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// A state machine built in code (host: AddState, AddTransition, optionally StartState). On entering
	/// a state each of its actions gets OnEnter; then, once per frame (Update, driven by PlayMakerFSM),
	/// OnUpdate until the action calls Finish. When every action of the state has finished, the event
	/// "FINISHED" is sent once. Event(name) follows the active state's transition for that name, or a
	/// global one (AddTransition with from = null); an unknown event is ignored. Leaving a state calls
	/// OnExit on its actions. A state change made by an action stops the remaining calls on the old state.
	/// </summary>
	public class Fsm
	{
		public const string FinishedEventName = "FINISHED";

		private class State
		{
			public string name;
			public FsmStateAction[] actions;
			public readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
			public bool finishSent;
		}

		private readonly Dictionary<string, State> states = new Dictionary<string, State>();
		private readonly Dictionary<string, string> globalTransitions = new Dictionary<string, string>();
		private State active;
		private int stateChanges;
		private bool started;

		public string Name { get; set; } = "FSM";
		public MonoBehaviour Owner { get; set; }
		public FsmVariables Variables { get; } = new FsmVariables();

		/// <summary>The state entered by Start; the first added state unless set.</summary>
		public string StartState { get; set; }

		public string ActiveStateName { get { return active != null ? active.name : string.Empty; } }

		/// <summary>Host-side: declares a state with its actions, run in order.</summary>
		public void AddState(string name, params FsmStateAction[] actions)
		{
			states[name] = new State { name = name, actions = actions ?? new FsmStateAction[0] };
			if (StartState == null)
			{
				StartState = name;
			}
		}

		/// <summary>Host-side: event eventName in state from leads to state to; from = null for any state.</summary>
		public void AddTransition(string from, string eventName, string to)
		{
			if (from == null)
			{
				globalTransitions[eventName] = to;
			}
			else
			{
				states[from].transitions[eventName] = to;
			}
		}

		/// <summary>Enters the start state, once. Event and SetState start the machine first if needed.</summary>
		public void Start()
		{
			if (started)
			{
				return;
			}
			started = true;
			if (StartState != null && active == null)
			{
				SetState(StartState);
			}
		}

		public void Event(string eventName)
		{
			Start();
			if (eventName == null)
			{
				return;
			}
			string to;
			if ((active != null && active.transitions.TryGetValue(eventName, out to)) || globalTransitions.TryGetValue(eventName, out to))
			{
				SetState(to);
			}
		}

		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent != null)
			{
				Event(fsmEvent.Name);
			}
		}

		public void SetState(string stateName)
		{
			started = true;
			State next;
			if (!states.TryGetValue(stateName, out next))
			{
				Debug.LogWarning("Fsm " + Name + ": no state named " + stateName);
				return;
			}
			int change = ++stateChanges;
			State previous = active;
			if (previous != null)
			{
				foreach (FsmStateAction action in previous.actions)
				{
					action.OnExit();
					if (change != stateChanges)
					{
						return;
					}
				}
			}
			active = next;
			next.finishSent = false;
			foreach (FsmStateAction action in next.actions)
			{
				action.Fsm = this;
				action.Finished = false;
			}
			foreach (FsmStateAction action in next.actions)
			{
				action.OnEnter();
				if (change != stateChanges)
				{
					return;
				}
			}
			CheckFinished();
		}

		/// <summary>One frame of the active state: OnUpdate for each unfinished action.</summary>
		public void Update()
		{
			if (active == null)
			{
				return;
			}
			int change = stateChanges;
			foreach (FsmStateAction action in active.actions)
			{
				if (!action.Finished)
				{
					action.OnUpdate();
					if (change != stateChanges)
					{
						return;
					}
				}
			}
			CheckFinished();
		}

		private void CheckFinished()
		{
			if (active.finishSent)
			{
				return;
			}
			foreach (FsmStateAction action in active.actions)
			{
				if (!action.Finished)
				{
					return;
				}
			}
			active.finishSent = true;
			Event(FinishedEventName);
		}
	}

}

/// <summary>The component that owns an Fsm and gives it a frame: Start enters the start state, Update ticks it.</summary>
public class PlayMakerFSM : MonoBehaviour
{
	private HutongGames.PlayMaker.Fsm fsm;

	public HutongGames.PlayMaker.Fsm Fsm
	{
		get { return fsm ??= new HutongGames.PlayMaker.Fsm { Owner = this }; }
	}

	public string FsmName
	{
		get { return Fsm.Name; }
		set { Fsm.Name = value; }
	}

	public HutongGames.PlayMaker.FsmVariables FsmVariables { get { return Fsm.Variables; } }

	public string ActiveStateName { get { return Fsm.ActiveStateName; } }

	public void SendEvent(string eventName)
	{
		Fsm.Event(eventName);
	}

	protected void Start()
	{
		Fsm.Start();
	}

	protected void Update()
	{
		Fsm.Update();
	}
}
