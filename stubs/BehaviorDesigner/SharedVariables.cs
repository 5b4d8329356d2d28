// Stand-in for the Behavior Designer asset (BehaviorDesigner.Runtime): shared variables that tasks read and write.
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// A value a task field refers to. Tasks share a value by holding the same instance (host: assign
	/// one instance to several task fields and set IsShared); Name is the variable's name in the tree.
	/// </summary>
	public abstract class SharedVariable
	{
		public string Name { get; set; }
		public bool IsShared { get; set; }

		public abstract object GetValue();
		public abstract void SetValue(object value);
	}

	public abstract class SharedVariable<T> : SharedVariable
	{
		protected T mValue;

		public T Value
		{
			get { return mValue; }
			set { mValue = value; }
		}

		public override object GetValue()
		{
			return mValue;
		}

		public override void SetValue(object value)
		{
			mValue = (T)value;
		}

		public override string ToString()
		{
			return mValue == null ? "(null)" : mValue.ToString();
		}
	}

	public class SharedGameObject : SharedVariable<GameObject>
	{
	}

	public class SharedString : SharedVariable<string>
	{
	}

	public class SharedInt : SharedVariable<int>
	{
	}

	public class SharedFloat : SharedVariable<float>
	{
	}
}
