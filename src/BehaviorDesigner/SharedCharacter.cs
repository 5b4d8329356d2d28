/*
 * Serializable shared variable holding a Character; the explicit cast wraps a value in a new
 * instance.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
	[System.Serializable]
	public class SharedCharacter : SharedVariable<Character>
	{
		//  Type conversion
		public static explicit operator SharedCharacter(Character value) { SharedCharacter ret = new SharedCharacter(); ret.mValue = value; return ret; }
	}
}
