/*
 * Action that starts the Npc following a navigation route, passing nextState along, then releases
 * its occupied spot unless continueOccupy is set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("ルートに沿って移動")]
	[TaskIcon("Assets/BRIMELIN/Editor/BehaviorDesigner/Icons/NpcMove.png")]
	public class NpcMoveRoute : Action
	{
		public SharedNpcNavigationRoute target;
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
			npc.StartMoveRoute(target.Value, nextState.Value);

			// Same release rule as NpcMove: it happens in this update, right after the route
			// starts, and is skipped when no Occupier component exists.
			if (!continueOccupy && occupier != null)
			{
				OccupyService.Unoccupy(occupier);
			}

			return TaskStatus.Success;
		}
	}
}
