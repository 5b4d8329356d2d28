/*
 * Behavior-tree condition that takes an order directly from the shared order list through the
 * OrderContractor as a non-player take, limited by the wait time's ticks. It fails without a
 * contractor.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BRIMELIN;
using BRIMELIN.BehaviorDesigner;
using UnityEngine;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("オーダー受取")]
	public class TryTakeOrder : Conditional
	{
		public SharedOrderList orderList;

		public TimeObject waitTime;

		public override TaskStatus OnUpdate()
		{
			OrderList value = orderList.Value;
			OrderContractor component = GetComponent<OrderContractor>();
			if (component == null)
			{
				return TaskStatus.Failure;
			}
			// Zero ticks is passed when no TimeObject is set.
			long maxTranferCost = 0L;
			if (waitTime != null)
			{
				maxTranferCost = waitTime.Time.Ticks;
			}
			if (component.TryTakeOrder(value, isPlayerTake: false, maxTranferCost))
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
