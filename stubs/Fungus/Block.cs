// Stand-in for the Fungus asset (blocks): a Block runs its commandList in order. Each command gets OnEnter;
// the next one starts when it calls Continue, at once if that happens inside OnEnter, else whenever it
// happens later (a callback, a coroutine, a tween).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
	public enum ExecutionState
	{
		Idle,
		Executing,
	}

	public class Block : MonoBehaviour
	{
		public string blockName = "New Block";
		public string description = "";
		public int itemId = -1;
		public List<Command> commandList = new List<Command>();

		[NonSerialized]
		public ExecutionState executionState;
		[NonSerialized]
		public Command activeCommand;

		internal Flowchart flowchart;
		int nextIndex = -1;
		bool running;
		int executionCount;
		Action onComplete;

		public ExecutionState State
		{
			get { return executionState; }
		}

		public bool IsExecuting()
		{
			return executionState == ExecutionState.Executing;
		}

		public int GetExecutionCount()
		{
			return executionCount;
		}

		public Flowchart GetFlowchart()
		{
			return flowchart != null ? flowchart : GetComponent<Flowchart>();
		}

		// Host side: adds a command component of type T to this block's object and appends it to commandList.
		public T AddCommand<T>() where T : Command
		{
			var command = gameObject.AddComponent<T>();
			command.parentBlock = this;
			command.itemId = commandList.Count;
			commandList.Add(command);
			return command;
		}

		public bool Execute(int commandIndex = 0, Action onComplete = null)
		{
			if (IsExecuting())
			{
				Debug.LogWarning("Block " + blockName + " is already executing");
				return false;
			}
			executionState = ExecutionState.Executing;
			executionCount++;
			this.onComplete = onComplete;
			activeCommand = null;
			nextIndex = commandIndex;
			Run();
			return true;
		}

		public void Stop()
		{
			if (!IsExecuting())
			{
				return;
			}
			var command = activeCommand;
			activeCommand = null;
			nextIndex = -1;
			executionState = ExecutionState.Idle;
			onComplete = null;
			if (command != null)
			{
				command.isExecuting = false;
				command.OnStopExecuting();
			}
		}

		internal void ContinueFrom(Command command, int index)
		{
			if (!IsExecuting() || activeCommand != command)
			{
				return;
			}
			command.isExecuting = false;
			command.OnExit();
			activeCommand = null;
			nextIndex = index;
			Run();
		}

		// Runs commands until one is left waiting for its Continue. A Continue made inside OnEnter only sets
		// nextIndex; the loop already on the stack picks it up, so long chains do not nest.
		void Run()
		{
			if (running)
			{
				return;
			}
			running = true;
			try
			{
				while (IsExecuting() && nextIndex >= 0)
				{
					int i = nextIndex;
					nextIndex = -1;
					while (i < commandList.Count && (commandList[i] == null || !commandList[i].enabled))
					{
						i++;
					}
					if (i >= commandList.Count)
					{
						Finish();
						break;
					}
					var command = commandList[i];
					activeCommand = command;
					command.parentBlock = this;
					command.commandIndex = i;
					command.isExecuting = true;
					try
					{
						command.OnEnter();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						Stop();
					}
				}
			}
			finally
			{
				running = false;
			}
		}

		void Finish()
		{
			executionState = ExecutionState.Idle;
			activeCommand = null;
			var callback = onComplete;
			onComplete = null;
			if (callback != null)
			{
				callback();
			}
		}
	}
}
