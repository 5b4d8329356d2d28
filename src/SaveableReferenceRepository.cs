/*
 * Keeps a static map from SavedataID to a live Unity object, so that saved IDs can be turned back
 * into object references on load. Objects register themselves with Add and leave with Remove, and
 * the map hashes and compares keys with SavedataID.Comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{

public class SaveableReferenceRepository
{

	public static List<SavedataID> idlist = new List<SavedataID>();
	
	public static Dictionary<SavedataID, UnityEngine.Object>
		dictonary = new Dictionary<SavedataID, UnityEngine.Object>(new SavedataID.Comparer());
	

	public static UnityEngine.Object Find(SavedataID savedataID)
	{
		if(! dictonary.ContainsKey( savedataID ))
		{
			return null;
		}
		
		return dictonary[ savedataID ];
	}
	
	public static T Find<T>(SavedataID savedataID)
		where T : UnityEngine.Object
	{
		UnityEngine.Object obj = Find(savedataID);
		// A missing ID returns null, and so does a found object whose type is not T.
		if(obj == null)
		{
			return null;
		}
		
		return obj as T;
	}

	
	public static void Add(UnityEngine.Object obj, SavedataID id)
	{
		// Undefined IDs are rejected with an error log, so the default ID is never stored and
		// always looks up as null.
		if(id.Undefined)
		{
			Debug.LogError(string.Format("ID未定義です。Type={0} Name={1} GetInstanceID={2}", obj.GetType().FullName, obj.name, obj.GetInstanceID()));
			return;
		}
		
		// Adding the same instance again is silent; a different object under the same ID logs both
		// objects and the first registration is kept.
		if(dictonary.ContainsKey(id))
		{
			UnityEngine.Object element = dictonary[id];
			if(element.GetInstanceID() != obj.GetInstanceID())
			{
				Debug.LogError( string.Format("IDが重複しています。ID={0}, Type={1} Name={2} GetInstanceID={3}\nType={4} Name={5} GetInstanceID={6}",
											  id.ToString(),
											  obj.GetType().FullName, obj.name, obj.GetInstanceID(),
											  element.GetType().FullName, element.name, element.GetInstanceID()) );
			}
			
			return;
		}
		
		dictonary[id] = obj;
	}
	
	public static void Remove(SavedataID id)
	{
		if(! dictonary.ContainsKey(id))
		{
			return;
		}

		dictonary.Remove(id);
	}

}

}
