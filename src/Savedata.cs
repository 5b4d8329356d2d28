/*
 * Base class for the serializable snapshots that ISavedataSerializer objects produce in OnSave and
 * consume in OnLoad, plus static helpers. The helpers turn Unity object references into
 * SavedataObjectReference values that hold only IDs. They convert single objects, lists and arrays
 * to and from their snapshot types, and turn a root object into JSON with JsonUtility. The load
 * helpers build new targets with new T(), except LoadDirect, which fills an existing one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
[Serializable]
public class Savedata
{
	public int version;

	public static T[] CloneArray<T>(T[] array)
	{
		if(array == null)
		{
			return null;
		}
		
		// Array.Clone is shallow, so the elements are shared with the source.
		return (T[])array.Clone();
	}
	
	public static List<T> CloneList<T>(List<T> list)
	{
		if(list == null)
		{
			return null;
		}
		
		return new List<T>(list);
	}



	
	/// <summary>
	/// A null obj leaves the reference with the default, undefined ID, which the repository never
	/// registers, so it loads back as null.
	/// </summary>
	public static SavedataObjectReference SaveReference<T>(T obj)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		SavedataObjectReference reference = new SavedataObjectReference();
		reference.Save(obj);
		
		return reference;
	}
	
	public static void SaveReference<T>(out SavedataObjectReference reference, T obj)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		reference = new SavedataObjectReference();
		reference.Save<T>(obj);
	}
	
	public static void LoadReference<T>(out T obj, SavedataObjectReference reference)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		reference.Load<T>(out obj);
	}
	
	public static SavedataObjectReference[] SaveReferenceArray<T>(T[] objectArray)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		// Null input gives an empty array, so a saved reference array is never null.
		if(objectArray == null)
		{
			return new SavedataObjectReference[0];
		}
		
		SavedataObjectReference[] result = new SavedataObjectReference[ objectArray.Length ];
		
		for(int i = 0; i < objectArray.Length; ++i)
		{
			SavedataObjectReference obj = new SavedataObjectReference();
			obj.Save(objectArray[i]);
			
			result[i] = obj;
		}
		
		return result;
	}
	
	public static void SaveReferenceArray<T>(out SavedataObjectReference[] referenceArray, T[] objectArray)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		if(objectArray == null)
		{
			referenceArray = new SavedataObjectReference[0];
			return;
		}
		
		referenceArray = new SavedataObjectReference[ objectArray.Length ];
		
		for(int i = 0; i < objectArray.Length; ++i)
		{
			SavedataObjectReference obj = new SavedataObjectReference();
			obj.Save(objectArray[i]);
			
			referenceArray[i] = obj;
		}
	}
	
	public static void LoadReferenceArray<T>(out T[] objectArray, SavedataObjectReference[] referenceArray)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		if(referenceArray == null)
		{
			objectArray = new T[0];
			return;
		}
		
		objectArray = new T[ referenceArray.Length ];
		
		// Each slot is looked up on its own; an ID with no registered object leaves null in that
		// slot.
		for(int i = 0; i < objectArray.Length; ++i)
		{
			referenceArray[i].Load<T>(out objectArray[i]);
		}
	}
	

	public static List<SavedataObjectReference> SaveReferenceList<T>(List<T> objectList)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		List<SavedataObjectReference> referenceList = new List<SavedataObjectReference>();
		
		if(objectList == null)
		{
			return referenceList;
		}
		
		foreach(T obj in objectList)
		{
			SavedataObjectReference element = new SavedataObjectReference();
			element.Save(obj);
			
			referenceList.Add(element);
		}
		
		return referenceList;
	}
	
	public static void SaveReferenceList<T>(out List<SavedataObjectReference> referenceList, List<T> objectList)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		referenceList = new List<SavedataObjectReference>();
		
		if(objectList == null)
		{
			return;
		}
		
		foreach(T obj in objectList)
		{
			SavedataObjectReference element = new SavedataObjectReference();
			element.Save(obj);
			
			referenceList.Add(element);
		}
	}
	
	public static void LoadReferenceList<T>(out List<T> outlist, List<SavedataObjectReference> referencelist)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		// Unlike the array form, a null list loads as null, not as an empty list.
		if(referencelist == null)
		{
			outlist = null;
			return;
		}

		outlist = new List<T>();
		
		foreach(SavedataObjectReference element in referencelist)
		{
			outlist.Add(element.Load<T>());
		}
	}
	
	
	
	
	/// <summary>
	/// Each OnSave result is cast to SavedataType, so an element that returns another type throws
	/// InvalidCastException, and a null savelist throws in the loop.
	/// </summary>
	public static void SaveDataList<SavedataType, T>(out List<SavedataType> outlist, List<T> savelist)
		where SavedataType : Savedata, new()
		 where T : ISavedataSerializer
	{
		outlist = new List<SavedataType>();
		
		foreach(T element in savelist)
		{
			outlist.Add((SavedataType)element.OnSave());
		}
	}

	public static void LoadDataList<T, SavedataType>(out List<T> outlist, List<SavedataType> loaddataList)
		where T : ISavedataSerializer, new()
		 where SavedataType : Savedata
	{
		outlist = new List<T>();
		
		foreach(SavedataType element in loaddataList)
		{
			T loadData = new T();
			loadData.OnLoad(element);
			
			outlist.Add( loadData );
		}
	}
	
	public static void SaveArray<SavedataType, T>(out SavedataType[] outArray, T[] saveArray)
		where SavedataType : Savedata, new()
		 where T : ISavedataSerializer
	{
		if(saveArray == null)
		{
			outArray = null;
			return;
		}
		
		outArray = new SavedataType[ saveArray.Length ];
		
		for(int i = 0; i < saveArray.Length; ++i)
		{
			// Null entries stay null, which keeps the indices aligned with the source array.
			if(saveArray[i] == null)
			{
				outArray[i] = null;
				continue;
			}
			outArray[i] = (SavedataType)saveArray[i].OnSave();
		}
	}

	/// <summary>
	/// A nonzero size fixes the result length: with 3 saved entries, size 5 gives 5 slots with the
	/// last 2 left default, and size 2 loads only the first 2. Size 0 uses the saved length.
	/// </summary>
	public static void LoadArray<T, SavedataType>(out T[] array, SavedataType[] loadArray, int size = 0)
		where T : ISavedataSerializer, new()
		 where SavedataType : Savedata
	{
		if(loadArray == null)
		{
			// Without saved data the array still has size slots, all default.
			array = new T[size];
			return;
		}
		
		int loadSize = loadArray.Length;
		if(size != 0)
		{
			loadSize = size;
		}
		
		array = new T[ loadSize ];
		
		for(int i = 0; i < loadArray.Length && i < loadSize; ++i)
		{
			// A null saved entry leaves its slot default rather than getting a freshly built
			// object.
			if(loadArray[i] == null)
			{
				continue;
			}
			T loadData = new T();
			loadData.OnLoad(loadArray[i]);
			
			array[i] = loadData;
		}
	}
	

	public static void Save<SavedataType, T>(out SavedataType savedata, T data)
		where SavedataType : Savedata, new()
		 where T : ISavedataSerializer
	{
		if(data == null)
		{
			// Null data gives null savedata without calling OnSave.
			savedata = null;
			return;
		}
		
		savedata = (SavedataType)data.OnSave();
	}
	



	public static void Load<SavedataType, T>(out T data, SavedataType loaddata)
		where SavedataType : Savedata
		 where T : ISavedataSerializer, new()
	{
		// A new T is always created and OnLoad always called, even when loaddata is null.
		data = new T();
		data.OnLoad(loaddata);
	}

	public static void LoadDirect<T, SavedataType>(T loadTarget, SavedataType savedata)
		where T : ISavedataSerializer
		 where SavedataType : Savedata
	{
		// The target must already exist; a null target is logged and skipped.
		if(loadTarget == null)
		{
			Debug.LogWarning("LoadDirect loadTarget is Null. Type = " + typeof(T).Name);
			return;
		}
		
		loadTarget.OnLoad(savedata);
	}

	



	public static string ToJson<T>(T target)
		where T : ISavedataSerializer
	{
		// Only the Savedata returned by OnSave is serialized, not the target object itself.
		Savedata outputData = target.OnSave();
		return JsonUtility.ToJson(outputData);
	}
	
	public static T FromJson<T>(string Json)
		where T : Savedata
	{
		return JsonUtility.FromJson<T>(Json);
	}
	

	public bool Equals(Savedata other)
	{
		// Compares only version, so two snapshots of the same version but with different contents
		// count as equal; other must not be null.
		return other.version == version;
	}
	
}

[AttributeUsage(AttributeTargets.Class|AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
public class SavedataAttribute : System.Attribute
{
}

}
