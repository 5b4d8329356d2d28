/*
 * A small finite state machine keyed by a struct value, usually an enum, where each key owns
 * optional enter, update and exit callbacks. Initialize must run before AddState or ChangeState,
 * because it creates the dictionary they both use. The owner then calls Update every frame to run
 * the current state's update callback.
 */
using System;
using System.Collections.Generic;

namespace BRIMELIN
{
	/// <summary>
	/// ステートマシン
	/// ex, SimpleStateMashine<State> fsm = new SimpleStateMashine<State>();
	/// </summary>
	public class SimpleStateMachine <T> where T:struct
	{
		class State
		{
			Action onEnter, onUpdate, onExit;

			public State(Action onEnter, Action onUpdate, Action onExit)
			{
				this.onEnter = onEnter;
				this.onUpdate = onUpdate;
				this.onExit = onExit;
			}

			public void Enter()
			{
				if (onEnter != null)
					onEnter();
			}

			public void Update()
			{
				if (onUpdate != null)
					onUpdate();
			}

			public void Exit()
			{
				if (onExit != null)
					onExit();
			}
		}

		Dictionary<T, State> states;
		State currentState;
		/// <summary>
		/// Starts as default(T), so Current reports the enum's zero member even before any
		/// ChangeState call.
		/// </summary>
		T current = default(T);
		public T Current{ get { return current; } }

		public void Initialize()
		{
			states = new Dictionary<T,State>();
		}

		/// <summary>
		/// ステートマシンの実行
		/// </summary>
		public void Update()
		{
			if (currentState != null)
				currentState.Update();
		}

		/// <summary>
		/// ステートの追加
		/// </summary>
		public void AddState(T state
			, Action onEnter, Action onUpdate, Action onExit)
		{
			// Registering the same key twice throws, because Dictionary.Add rejects duplicate
			// keys.
			states.Add(state, new State(onEnter, onUpdate, onExit));
		}

		/// <summary>
		/// ステートを変更する
		/// </summary>
		public void ChangeState(T state)
		{
			// Changing to the state that is already active does nothing, and no exit or enter
			// callback fires. A key that was never registered throws KeyNotFoundException from the
			// indexer.
			if (currentState == states[state])
				return;

			if (currentState != null)
				currentState.Exit();

			current = state;
			currentState = states[current];

			if (currentState != null)
				currentState.Enter();
		}
	}
}
