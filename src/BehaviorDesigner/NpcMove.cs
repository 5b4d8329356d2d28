/*
 * Action that starts the Npc moving toward a navigation point, with nextState passed along, and
 * then releases the occupied spot unless continueOccupy is set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPC専用移動")]
	[TaskIcon("Assets/BRIMELIN/Editor/BehaviorDesigner/Icons/NpcMove.png")]
	public class NpcMove : Action
	{
		public SharedNpcNavigationPoint target;
		public SharedNpcState nextState;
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
			// そのポイントにいくように経路探索を開始
			npc.StartMove(target.Value, nextState.Value);

			// Unoccupy runs right after StartMove returns, in the same update rather than on
			// arrival; objects without an Occupier skip it.
			if (!continueOccupy && occupier != null)
			{
				OccupyService.Unoccupy(occupier);
			}

			return TaskStatus.Success;
		}
	}
}
