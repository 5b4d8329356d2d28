/*
 * Action that starts a notify wait with timeout like NpcWaitNotify, but also passes the
 * timeOutCancelOrders list to StartWaitNotify; it succeeds immediately.
 */
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("特定の通知があるまで待機、タイムアウト時はオーダーを取り消す")]
	public class NpcWaitOrderNotify : Action
	{
		public SharedNpcNotify waitNotify;
		public SharedNpcState nextState;
		public SharedGameTime timeOut;
		public SharedNpcState timeOutState;
		/// <summary>
		/// Handed to StartWaitNotify as-is; NpcWaitNotify passes null in this position.
		/// </summary>
		public List<OrderList> timeOutCancelOrders;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			npc.StartWaitNotify(waitNotify.Value, nextState.Value, timeOut.Value, timeOutState.Value, timeOutCancelOrders);

			return TaskStatus.Success;
		}
	}
}
