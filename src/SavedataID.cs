/*
 * Identifies a saveable object by a Guid plus a local number; a zero Guid or a zero local number
 * means undefined. NewID and Assign fill in a fresh Guid with local number 1, and the nested
 * Comparer lets SaveableReferenceRepository key its dictionary by this struct.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	
[Serializable]
public struct SavedataID
{
	public Guid guid;
	public int localId; //通常は1

	public static SavedataID NewID()
	{
		SavedataID id = new SavedataID();
		id.guid.SetGuid( System.Guid.NewGuid() );
		id.localId = 1;
		
		return id;
	}
	
	public override string ToString()
	{
		// Prints the 32 hex digits, a comma and localId, so a new ID ends in ",1".
		return string.Format("{0},{1}", guid.ToString(), localId);
	}
	
	/// <summary>
	/// An ID that is already defined is left untouched, so calling this again never changes a saved
	/// ID.
	/// </summary>
	public void Assign()
	{
		if(Undefined)
		{
			guid.SetGuid( System.Guid.NewGuid() );
			localId = 1;
		}
	}
	
	public bool Undefined
	{
		get { return (((guid.Undefined == true) || (localId == 0))); }
	}
	
	public override int GetHashCode()
	{
		// Sums the truncated Guid halves and localId, so values equal under == always hash alike.
		return (int)guid.high + (int)guid.low + localId;
	}
	public static bool operator == (SavedataID left, SavedataID right)
	{
		return (left.guid == right.guid) && (left.localId == right.localId);
	}
	public static bool operator != (SavedataID left, SavedataID right)
	{
		return (left.guid != right.guid) || (left.localId != right.localId);
	}

	public override bool Equals(object obj)
	{
		if(obj is SavedataID)
		{
			SavedataID obj_ = (SavedataID)obj;
			return obj_ == this;
		}
		
		return base.Equals(obj);
	}
	
	public class Comparer : IEqualityComparer<SavedataID>
	{
		public bool Equals(SavedataID left, SavedataID right)
		{
			if(left.guid != right.guid)
			{
				return false;
			}
			
			if(left.localId != right.localId)
			{
				return false;
			}

			return true;
		}
		
		public int GetHashCode(SavedataID key)
		{
			return key.GetHashCode();
		}
		
	}
}

}
