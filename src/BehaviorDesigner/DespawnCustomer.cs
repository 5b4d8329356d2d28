/*
 * Action task that hands this Npc's GameObject and the chosen pool to the CustomerSpawner
 * singleton for despawning, then reports Success in the same update.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("お客デスポーン")]
	public class DespawnCustomer : Action
	{
		public NpcPool pool;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			CustomerSpawner.Instance.DespawnCustomer(pool, npc.gameObject);
			return TaskStatus.Success;
		}
	}
}
