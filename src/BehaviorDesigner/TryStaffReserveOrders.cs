/*
 * Behavior-tree condition that, when the staff holds no order yet, lets StaffEntity reserve one
 * within the wait-time limit and switches the NPC to the returned state. A null state means
 * failure.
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
	public class TryStaffReserveOrders : Conditional
	{
		public TimeObject waitTime;

		public override TaskStatus OnUpdate()
		{
			StaffEntity staffEntity = GetComponent<StaffEntity>();
			OrderContractor orderContractor = GetComponent<OrderContractor>();
			Npc npc = GetComponent<Npc>();
			// A leftover unprocessed order fails the task with a log message instead of reserving
			// another.
			if (orderContractor.FindOrder() != null)
			{
				Debug.Log("未処理のオーダーが残ったままになっています。");
				return TaskStatus.Failure;
			}
			long maxWaitTime = 0L;
			if (waitTime != null)
			{
				maxWaitTime = waitTime.Time.Ticks;
			}
			NpcState npcState = staffEntity.TryReserveOrderAndUnoccupy(maxWaitTime);
			if (npcState != null)
			{
				npc.SetState(npcState);
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
