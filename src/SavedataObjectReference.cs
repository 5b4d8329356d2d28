/*
 * Stores an object reference as its SavedataID and resolves it back through
 * SaveableReferenceRepository.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
[Serializable]
public struct SavedataObjectReference
{
	public SavedataID savedataID;
	
	
	public void Save<T>(T obj)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		// Null leaves the stored ID as it was, which on a fresh struct is the undefined default.
		if(obj == null)
		{
			return;
		}
		
		savedataID = obj.GetSavedataID();
	}
	
	public void Load<T>(out T obj)
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		// Only objects registered at the time of the call resolve; any other ID gives null.
		obj = SaveableReferenceRepository.Find<T>(savedataID);
	}
	
	public T Load<T>()
		where T : UnityEngine.Object, IReferenceSaveableObject
	{
		return SaveableReferenceRepository.Find<T>(savedataID);
	}
}

}
