// Stand-in for the Fungus asset (variables): flowchart variables are components keyed by name; each *Data
// struct holds either a literal or a reference to such a variable, and converts to and from its value.
using System;
using UnityEngine;

namespace Fungus
{
	public enum VariableScope
	{
		Private,
		Public,
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class VariableInfoAttribute : Attribute
	{
		public string Category;
		public string VariableType;
		public int Order;

		public VariableInfoAttribute(string category, string variableType, int order = 0)
		{
			Category = category;
			VariableType = variableType;
			Order = order;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class VariablePropertyAttribute : PropertyAttribute
	{
		public string defaultText = "<None>";
		public Type[] VariableTypes;

		public VariablePropertyAttribute(params Type[] variableTypes)
		{
			VariableTypes = variableTypes;
		}

		public VariablePropertyAttribute(string defaultText, params Type[] variableTypes)
		{
			this.defaultText = defaultText;
			VariableTypes = variableTypes;
		}
	}

	public abstract class Variable : MonoBehaviour
	{
		public VariableScope scope;
		public string key = "";

		public abstract void OnReset();
	}

	public abstract class VariableBase<T> : Variable
	{
		public T value;
		protected T startValue;

		public T Value
		{
			get { return value; }
			set { this.value = value; }
		}

		protected virtual void Start()
		{
			startValue = value;
		}

		public override void OnReset()
		{
			value = startValue;
		}

		public override string ToString()
		{
			return value == null ? "Null" : value.ToString();
		}
	}

	[VariableInfo("", "Boolean")]
	public class BooleanVariable : VariableBase<bool>
	{
	}

	[VariableInfo("", "Integer")]
	public class IntegerVariable : VariableBase<int>
	{
	}

	[VariableInfo("", "Float")]
	public class FloatVariable : VariableBase<float>
	{
	}

	[VariableInfo("", "String")]
	public class StringVariable : VariableBase<string>
	{
	}

	[VariableInfo("", "Vector3")]
	public class Vector3Variable : VariableBase<Vector3>
	{
	}

	[VariableInfo("", "Transform")]
	public class TransformVariable : VariableBase<Transform>
	{
	}

	[VariableInfo("", "GameObject")]
	public class GameObjectVariable : VariableBase<GameObject>
	{
	}

	[Serializable]
	public struct BooleanData
	{
		[VariableProperty("<Value>", typeof(BooleanVariable))]
		public BooleanVariable booleanRef;
		public bool booleanVal;

		public BooleanData(bool v)
		{
			booleanVal = v;
			booleanRef = null;
		}

		public static implicit operator bool(BooleanData data)
		{
			return data.Value;
		}

		public static implicit operator BooleanData(bool v)
		{
			return new BooleanData(v);
		}

		public bool Value
		{
			get { return booleanRef == null ? booleanVal : booleanRef.value; }
			set { if (booleanRef == null) { booleanVal = value; } else { booleanRef.value = value; } }
		}

		public string GetDescription()
		{
			return booleanRef == null ? booleanVal.ToString() : booleanRef.key;
		}
	}

	[Serializable]
	public struct IntegerData
	{
		[VariableProperty("<Value>", typeof(IntegerVariable))]
		public IntegerVariable integerRef;
		public int integerVal;

		public IntegerData(int v)
		{
			integerVal = v;
			integerRef = null;
		}

		public static implicit operator int(IntegerData data)
		{
			return data.Value;
		}

		public static implicit operator IntegerData(int v)
		{
			return new IntegerData(v);
		}

		public int Value
		{
			get { return integerRef == null ? integerVal : integerRef.value; }
			set { if (integerRef == null) { integerVal = value; } else { integerRef.value = value; } }
		}

		public string GetDescription()
		{
			return integerRef == null ? integerVal.ToString() : integerRef.key;
		}
	}

	[Serializable]
	public struct FloatData
	{
		[VariableProperty("<Value>", typeof(FloatVariable))]
		public FloatVariable floatRef;
		public float floatVal;

		public FloatData(float v)
		{
			floatVal = v;
			floatRef = null;
		}

		public static implicit operator float(FloatData data)
		{
			return data.Value;
		}

		public static implicit operator FloatData(float v)
		{
			return new FloatData(v);
		}

		public float Value
		{
			get { return floatRef == null ? floatVal : floatRef.value; }
			set { if (floatRef == null) { floatVal = value; } else { floatRef.value = value; } }
		}

		public string GetDescription()
		{
			return floatRef == null ? floatVal.ToString() : floatRef.key;
		}
	}

	[Serializable]
	public struct StringData
	{
		[VariableProperty("<Value>", typeof(StringVariable))]
		public StringVariable stringRef;
		public string stringVal;

		public StringData(string v)
		{
			stringVal = v;
			stringRef = null;
		}

		public static implicit operator string(StringData data)
		{
			return data.Value;
		}

		public static implicit operator StringData(string v)
		{
			return new StringData(v);
		}

		public string Value
		{
			get { return stringRef == null ? stringVal : stringRef.value; }
			set { if (stringRef == null) { stringVal = value; } else { stringRef.value = value; } }
		}

		public string GetDescription()
		{
			return stringRef == null ? (stringVal == null ? "Null" : stringVal.ToString()) : stringRef.key;
		}
	}

	[Serializable]
	public struct Vector3Data
	{
		[VariableProperty("<Value>", typeof(Vector3Variable))]
		public Vector3Variable vector3Ref;
		public Vector3 vector3Val;

		public Vector3Data(Vector3 v)
		{
			vector3Val = v;
			vector3Ref = null;
		}

		public static implicit operator Vector3(Vector3Data data)
		{
			return data.Value;
		}

		public static implicit operator Vector3Data(Vector3 v)
		{
			return new Vector3Data(v);
		}

		public Vector3 Value
		{
			get { return vector3Ref == null ? vector3Val : vector3Ref.value; }
			set { if (vector3Ref == null) { vector3Val = value; } else { vector3Ref.value = value; } }
		}

		public string GetDescription()
		{
			return vector3Ref == null ? vector3Val.ToString() : vector3Ref.key;
		}
	}

	[Serializable]
	public struct TransformData
	{
		[VariableProperty("<Value>", typeof(TransformVariable))]
		public TransformVariable transformRef;
		public Transform transformVal;

		public TransformData(Transform v)
		{
			transformVal = v;
			transformRef = null;
		}

		public static implicit operator Transform(TransformData data)
		{
			return data.Value;
		}

		public static implicit operator TransformData(Transform v)
		{
			return new TransformData(v);
		}

		public Transform Value
		{
			get { return transformRef == null ? transformVal : transformRef.value; }
			set { if (transformRef == null) { transformVal = value; } else { transformRef.value = value; } }
		}

		public string GetDescription()
		{
			return transformRef == null ? (transformVal == null ? "Null" : transformVal.ToString()) : transformRef.key;
		}
	}

	[Serializable]
	public struct GameObjectData
	{
		[VariableProperty("<Value>", typeof(GameObjectVariable))]
		public GameObjectVariable gameObjectRef;
		public GameObject gameObjectVal;

		public GameObjectData(GameObject v)
		{
			gameObjectVal = v;
			gameObjectRef = null;
		}

		public static implicit operator GameObject(GameObjectData data)
		{
			return data.Value;
		}

		public static implicit operator GameObjectData(GameObject v)
		{
			return new GameObjectData(v);
		}

		public GameObject Value
		{
			get { return gameObjectRef == null ? gameObjectVal : gameObjectRef.value; }
			set { if (gameObjectRef == null) { gameObjectVal = value; } else { gameObjectRef.value = value; } }
		}

		public string GetDescription()
		{
			return gameObjectRef == null ? (gameObjectVal == null ? "Null" : gameObjectVal.ToString()) : gameObjectRef.key;
		}
	}
}
