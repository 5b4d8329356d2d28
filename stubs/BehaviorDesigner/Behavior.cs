// Stand-in for the Behavior Designer asset (BehaviorDesigner.Runtime): the component that runs a task tree.
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// Runs a tree of tasks built in code (host: set RootTask). While enabled, the tree gets one pass per
	/// frame from Update: a pass walks from the root, resuming the tasks that returned Running.
	/// EnableBehavior starts the tree unless it is running (a finished tree starts again);
	/// DisableBehavior stops it, ends the running tasks (OnEnd) and, when called from inside a task, ends
	/// the pass at once. Every task gets Owner, gameObject and OnAwake once, when the tree first starts.
	/// StartWhenEnabled starts the tree from Start and from later OnEnable calls; OnDisable stops it.
	/// </summary>
	public abstract class Behavior : MonoBehaviour
	{
		private Task rootTask;
		private bool awoken;
		private bool startCalled;
		private int runId;
		private readonly List<Task> active = new List<Task>();
		private readonly List<Task> executed = new List<Task>();

		public string BehaviorName { get; set; } = "Behavior";
		public bool StartWhenEnabled { get; set; } = true;

		/// <summary>Running while the tree runs, then the status it finished with; Inactive when stopped.</summary>
		public TaskStatus ExecutionStatus { get; private set; } = TaskStatus.Inactive;

		/// <summary>Host-side: the root of the tree. Setting it stops a running tree.</summary>
		public Task RootTask
		{
			get { return rootTask; }
			set
			{
				DisableBehavior();
				rootTask = value;
				awoken = false;
			}
		}

		public void EnableBehavior()
		{
			if (rootTask == null || ExecutionStatus == TaskStatus.Running)
			{
				return;
			}
			if (!awoken)
			{
				awoken = true;
				AwakeTasks(rootTask);
			}
			ExecutionStatus = TaskStatus.Running;
		}

		public void DisableBehavior()
		{
			bool wasRunning = ExecutionStatus == TaskStatus.Running;
			ExecutionStatus = TaskStatus.Inactive;
			if (!wasRunning)
			{
				return;
			}
			runId++;
			Task[] ended = active.ToArray();
			active.Clear();
			foreach (Task task in ended)
			{
				task.started = false;
				if (task is ParentTask parent)
				{
					parent.runningChild = null;
				}
			}
			for (int i = ended.Length - 1; i >= 0; i--)
			{
				ended[i].OnEnd();
			}
			CompleteTasks(rootTask);
		}

		protected void Start()
		{
			startCalled = true;
			if (StartWhenEnabled)
			{
				EnableBehavior();
			}
		}

		protected void OnEnable()
		{
			if (startCalled && StartWhenEnabled)
			{
				EnableBehavior();
			}
		}

		protected void OnDisable()
		{
			DisableBehavior();
		}

		protected void Update()
		{
			if (ExecutionStatus != TaskStatus.Running)
			{
				return;
			}
			int id = runId;
			TaskStatus status = RunTask(rootTask, id);
			foreach (Task task in executed)
			{
				task.executedThisPass = false;
			}
			executed.Clear();
			if (id == runId && status != TaskStatus.Running)
			{
				ExecutionStatus = status;
				CompleteTasks(rootTask);
			}
		}

		private TaskStatus RunTask(Task task, int id)
		{
			if (!task.started)
			{
				task.started = true;
				active.Add(task);
				if (task is ParentTask starting)
				{
					starting.lastChildStatus = TaskStatus.Inactive;
				}
				task.OnStart();
				if (id != runId)
				{
					return TaskStatus.Inactive;
				}
			}
			TaskStatus status = task is ParentTask parent ? RunChildren(parent, id) : task.OnUpdate();
			if (id != runId)
			{
				return TaskStatus.Inactive;
			}
			if (status != TaskStatus.Running)
			{
				task.started = false;
				active.Remove(task);
				task.executedThisPass = true;
				executed.Add(task);
				task.OnEnd();
			}
			return status;
		}

		private TaskStatus RunChildren(ParentTask parent, int id)
		{
			List<Task> children = parent.ChildList;
			while (true)
			{
				Task child = parent.runningChild;
				if (child == null)
				{
					if (!parent.CanExecute())
					{
						break;
					}
					int index = parent.CurrentChildIndex();
					if (index < 0 || index >= children.Count)
					{
						break;
					}
					child = children[index];
					if (child.executedThisPass)
					{
						return TaskStatus.Running;
					}
				}
				TaskStatus status = RunTask(child, id);
				if (id != runId)
				{
					return TaskStatus.Inactive;
				}
				if (status == TaskStatus.Running)
				{
					parent.runningChild = child;
					return TaskStatus.Running;
				}
				parent.runningChild = null;
				parent.lastChildStatus = status;
				parent.OnChildExecuted(status);
			}
			return parent.lastChildStatus == TaskStatus.Inactive ? TaskStatus.Success : parent.lastChildStatus;
		}

		private void AwakeTasks(Task task)
		{
			task.Owner = this;
			task.gameObject = gameObject;
			task.OnAwake();
			if (task is ParentTask parent)
			{
				foreach (Task child in parent.ChildList)
				{
					AwakeTasks(child);
				}
			}
		}

		private void CompleteTasks(Task task)
		{
			task.OnBehaviorComplete();
			if (task is ParentTask parent)
			{
				foreach (Task child in parent.ChildList)
				{
					CompleteTasks(child);
				}
			}
		}
	}

	public class BehaviorTree : Behavior
	{
	}
}
