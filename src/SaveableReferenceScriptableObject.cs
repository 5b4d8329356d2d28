/*
 * A ScriptableObject that registers itself in SaveableReferenceRepository under its serialized ID
 * while enabled and removes itself when disabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
public class SaveableReferenceScriptableObject : ScriptableObject, IReferenceSaveableObject
{
	[SerializeField]
	private SavedataID savedataID;

	public SavedataID GetSavedataID() { return savedataID; }
	

	protected virtual void OnEnable()
	{
		// Outside play mode an undefined ID skips registration; in play mode Add is always called
		// and logs an undefined ID itself.
		if(! Application.isPlaying)
		{
			AassignSavedataID();
			
			if(savedataID.Undefined)
			{
				return;
			}
		}
		
		SaveableReferenceRepository.Add(this, savedataID);
	}
	
	protected virtual void OnDisable()
	{
		SaveableReferenceRepository.Remove(savedataID);
	}
	
	
	public void AassignSavedataID()
	{
	}

}

}
