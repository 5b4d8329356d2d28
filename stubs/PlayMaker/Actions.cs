// Stand-in for the PlayMaker asset (HutongGames.PlayMaker): state actions, FSM variables, events and attributes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// Work done in a state. Fsm is set when the state is entered; Reset is an editor callback and is
	/// not called by the machine.
	/// </summary>
	public abstract class FsmStateAction
	{
		public Fsm Fsm { get; internal set; }
		public GameObject Owner { get { return Fsm != null && Fsm.Owner != null ? Fsm.Owner.gameObject : null; } }
		public bool Finished { get; internal set; }

		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnExit() { }

		public void Finish()
		{
			Finished = true;
		}

		public void Event(FsmEvent fsmEvent)
		{
			Fsm.Event(fsmEvent);
		}
	}

	public class FsmEvent
	{
		public FsmEvent(string name) { Name = name; }
		public string Name { get; }
	}

	public abstract class NamedVariable
	{
		public string Name { get; set; }
	}

	public class FsmBool : NamedVariable
	{
		public bool Value { get; set; }
	}

	public class FsmInt : NamedVariable
	{
		public int Value { get; set; }
		public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
	}

	public class FsmFloat : NamedVariable
	{
		public float Value { get; set; }
	}

	public class FsmString : NamedVariable
	{
		public string Value { get; set; } = string.Empty;
	}

	public class FsmEnum : NamedVariable
	{
		public Enum Value { get; set; }
	}

	public class FsmObject : NamedVariable
	{
		public UnityEngine.Object Value { get; set; }
	}

	public class FsmGameObject : NamedVariable
	{
		public GameObject Value { get; set; }
	}

	/// <summary>The named variables of an Fsm; asking for a name that does not exist yet creates it.</summary>
	public class FsmVariables
	{
		/// <summary>
		/// Every variable type shares this one dictionary, so a name belongs to whichever type
		/// first asked for it, and Get casts the stored variable to the type asked for now;
		/// PlayMaker keeps a separate list for each type.
		/// </summary>
		private readonly Dictionary<string, NamedVariable> variables = new Dictionary<string, NamedVariable>();

		private T Get<T>(string name) where T : NamedVariable, new()
		{
			NamedVariable variable;
			if (!variables.TryGetValue(name, out variable))
			{
				variable = new T { Name = name };
				variables[name] = variable;
			}
			return (T)variable;
		}

		public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
		public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
		public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
		public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
		public FsmEnum GetFsmEnum(string name) { return Get<FsmEnum>(name); }
		public FsmObject GetFsmObject(string name) { return Get<FsmObject>(name); }
		public FsmGameObject GetFsmGameObject(string name) { return Get<FsmGameObject>(name); }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(string category) { Category = category; }
		public string Category { get; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ObjectTypeAttribute : Attribute
	{
		public ObjectTypeAttribute(Type objectType) { ObjectType = objectType; }
		public Type ObjectType { get; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute
	{
	}
}
