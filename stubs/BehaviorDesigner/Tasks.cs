// Stand-in for the Behavior Designer asset (BehaviorDesigner.Runtime.Tasks): the task classes a tree is built from.
using System;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks
{
	public enum TaskStatus
	{
		Inactive,
		Failure,
		Success,
		Running
	}

	/// <summary>Editor-side data of a task node; only the comment is kept.</summary>
	public class NodeData
	{
		public string Comment { get; set; }
	}

	/// <summary>
	/// A node of a tree. The owning Behavior sets Owner and gameObject before OnAwake, calls OnStart
	/// when the task begins an execution, OnUpdate while it runs and OnEnd when it finishes or is stopped.
	/// </summary>
	public abstract class Task
	{
		// Runner state (see Behavior.RunTask).
		internal bool started;
		internal bool executedThisPass;

		public Behavior Owner { get; internal set; }
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
		public NodeData NodeData { get; set; } = new NodeData();

		public virtual void OnAwake() { }
		public virtual void OnStart() { }
		public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
		public virtual void OnEnd() { }
		/// <summary>Editor callback that resets the fields; the runner never calls it.</summary>
		public virtual void OnReset() { }
		public virtual void OnBehaviorComplete() { }
		public virtual void OnDrawGizmos() { }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		protected GameObject GetDefaultGameObject(GameObject go)
		{
			return go != null ? go : gameObject;
		}
	}

	public abstract class Action : Task
	{
	}

	public abstract class Conditional : Task
	{
	}

	/// <summary>
	/// A task with children. The runner asks CanExecute, runs children[CurrentChildIndex()] and reports
	/// each result through OnChildExecuted, until CanExecute says no; the parent ends with the status of
	/// the last child it ran. A child is not run twice in one pass: the parent then stays Running and
	/// goes on next frame.
	/// </summary>
	public abstract class ParentTask : Task
	{
		protected List<Task> children = new List<Task>();

		/// <summary>Host-side: appends a child (the tree is built in code).</summary>
		public void AddChild(Task child)
		{
			children.Add(child);
		}

		public virtual int CurrentChildIndex() { return 0; }
		public virtual bool CanExecute() { return true; }
		public virtual void OnChildExecuted(TaskStatus childStatus) { }
		public virtual void OnConditionalAbort(int childIndex) { }

		// Runner state: the child that returned Running, and the status of the last finished child.
		internal List<Task> ChildList { get { return children; } }
		internal Task runningChild;
		internal TaskStatus lastChildStatus;
	}

	public abstract class Composite : ParentTask
	{
	}

	/// <summary>Runs its children in order until one fails.</summary>
	public class Sequence : Composite
	{
		private int currentChild;
		private TaskStatus status = TaskStatus.Inactive;

		public override int CurrentChildIndex() { return currentChild; }
		public override bool CanExecute() { return currentChild < children.Count && status != TaskStatus.Failure; }
		public override void OnChildExecuted(TaskStatus childStatus) { currentChild++; status = childStatus; }
		public override void OnConditionalAbort(int childIndex) { currentChild = childIndex; status = TaskStatus.Inactive; }
		public override void OnEnd() { currentChild = 0; status = TaskStatus.Inactive; }
	}

	/// <summary>Runs its children in order until one succeeds.</summary>
	public class Selector : Composite
	{
		private int currentChild;
		private TaskStatus status = TaskStatus.Inactive;

		public override int CurrentChildIndex() { return currentChild; }
		public override bool CanExecute() { return currentChild < children.Count && status != TaskStatus.Success; }
		public override void OnChildExecuted(TaskStatus childStatus) { currentChild++; status = childStatus; }
		public override void OnConditionalAbort(int childIndex) { currentChild = childIndex; status = TaskStatus.Inactive; }
		public override void OnEnd() { currentChild = 0; status = TaskStatus.Inactive; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class TaskCategoryAttribute : Attribute
	{
		public TaskCategoryAttribute(string category) { Category = category; }
		public string Category { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TaskDescriptionAttribute : Attribute
	{
		public TaskDescriptionAttribute(string description) { Description = description; }
		public string Description { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TaskIconAttribute : Attribute
	{
		public TaskIconAttribute(string iconPath) { IconPath = iconPath; }
		public string IconPath { get; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RequiredFieldAttribute : Attribute
	{
	}
}
