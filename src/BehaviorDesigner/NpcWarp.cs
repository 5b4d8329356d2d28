/*
 * Action that puts the Npc directly at a navigation point with Warp, then releases its occupied
 * spot unless continueOccupy is set or the object has no Occupier.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPC用ワープ")]
	public class NpcWarp : Action
	{
		public SharedNpcNavigationPoint target;
		public bool continueOccupy;

		private Npc npc;
		private Occupier occupier;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
			occupier = GetComponent<Occupier>();
		}

		public override TaskStatus OnUpdate()
		{
			npc.Warp(target.Value);

			if (!continueOccupy && occupier != null)
			{
				OccupyService.Unoccupy(occupier);
			}

			return TaskStatus.Success;
		}
	}
}
