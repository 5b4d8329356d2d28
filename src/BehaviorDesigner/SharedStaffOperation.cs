/*
 * Behavior Designer shared-variable type for StaffOperation, so tree tasks can hand an operation
 * to one another.
 */
using BehaviorDesigner.Runtime;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;
using System;

namespace BRIMELIN.BehaviorDesigner
{
	[Serializable]
	public class SharedStaffOperation : SharedVariable<StaffOperation>
	{
		/// <summary>
		/// Each cast creates a new wrapper around the value.
		/// </summary>
		public static explicit operator SharedStaffOperation(StaffOperation value)
		{
			SharedStaffOperation sharedStaffOperation = new SharedStaffOperation();
			sharedStaffOperation.mValue = value;
			return sharedStaffOperation;
		}
	}
}
