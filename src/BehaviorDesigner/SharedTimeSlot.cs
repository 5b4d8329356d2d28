/*
 * Serializable shared variable holding a TimeSlot; the explicit cast wraps a value in a new
 * instance.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
	[System.Serializable]
	public class SharedTimeSlot : SharedVariable<TimeSlot>
	{
		//  Type conversion
		public static explicit operator SharedTimeSlot(TimeSlot value) { SharedTimeSlot ret = new SharedTimeSlot(); ret.mValue = value; return ret; }
	}
}
