/*
 * Action that despawns this Npc into the chosen pool through NpcSystem and reports Success as soon
 * as that call returns.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPCデスポーン")]
	public class NpcDespawn : Action
	{
		public NpcPool pool;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			NpcSystem.Despawn(npc, pool);//(Npc)対象コンポーネント, (NpcPool)デスポーンするプール 
			return TaskStatus.Success;
		}
	}
}
