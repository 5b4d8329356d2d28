/*
 * Behavior tree action that records the current game time as the cafe arrival time of this NPC's
 * character.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("カフェ到着時間セット")]
	public class SetCharacterCafeArrivalTime : Action
	{
		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			// Only objects with an OrderContractor record an arrival; others fail and leave the
			// stored time unchanged.
			var contractor = GetComponent<OrderContractor> ();
			if (contractor == null)
			{
				return TaskStatus.Failure;
			}
			var characterCondition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find (npc.character);
			characterCondition.CafeArrivalTime = new GameTime (SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
			return TaskStatus.Success;
		}
	}

}
