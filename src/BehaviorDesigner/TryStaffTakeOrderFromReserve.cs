/*
 * Behavior-tree condition that asks the OrderContractor to take the order it previously reserved.
 * It fails when the component is missing or the take does not succeed.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("オーダー受け取り予約")]
	public class TryStaffTakeOrderFromReserve : Conditional
	{
		public override TaskStatus OnUpdate()
		{
			OrderContractor component = GetComponent<OrderContractor>();
			if (component == null)
			{
				return TaskStatus.Failure;
			}
			if (component.TryStaffTakeOrderFromReserve())
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
