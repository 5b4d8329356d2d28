/*
 * Action that delivers a notify value to the Npc on the target GameObject and succeeds if that Npc
 * reports it accepted it.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using System;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPCに通知を送る")]
	public class NpcSentNotify : Action
	{
		public SharedNpcNotify sentNotify;
		public SharedGameObject targetNpc;

		public override void OnStart()
		{
		}

		public override TaskStatus OnUpdate()
		{
			GameObject retObj = targetNpc.Value;

			if (retObj == null)
			{
				return TaskStatus.Failure;
			}

			// When the target is the PlayableCafeWorks singleton's object, nothing is sent and the
			// task succeeds straight away.
			if (retObj == PlayableCafeWorks.Instance.gameObject)
			{
				return TaskStatus.Success;
			}

			var npc = retObj.GetComponent<Npc>();

			// ReceiveNotify's boolean result maps directly to Success or Failure.
			if (npc.ReceiveNotify(sentNotify.Value))
			{
				return TaskStatus.Success;
			}
			else
			{
				return TaskStatus.Failure;
			}
		}
	}
}
