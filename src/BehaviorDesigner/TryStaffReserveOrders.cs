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
			StaffEntity component = GetComponent<StaffEntity>();
			OrderContractor component2 = GetComponent<OrderContractor>();
			Npc component3 = GetComponent<Npc>();
			if (component2.FindOrder() != null)
			{
				Debug.Log((object)"未処理のオーダーが残ったままになっています。");
				return TaskStatus.Failure;
			}
			long maxWaitTime = 0L;
			GameTime gameTime;
			if ((Object)waitTime != (Object)null)
			{
				gameTime = waitTime.Time;
				maxWaitTime = gameTime.Ticks;
			}
			NpcState npcState = component.TryReserveOrderAndUnoccupy(maxWaitTime);
			if ((Object)npcState != (Object)null)
			{
				component3.SetState(npcState);
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
