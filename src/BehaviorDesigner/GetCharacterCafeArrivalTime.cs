/*
 * Behavior tree action that writes the CafeArrivalTime recorded for this NPC's character into a
 * shared GameTime variable and always succeeds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("カフェ到着時間を取得")]
	public class GetCharacterCafeArrivalTime : Action
	{
		public SharedGameTime targetVariable;

		private Npc npc;
		public override void OnStart()
		{
			// Cached once per task start; OnUpdate needs the Npc to find the character.
			npc = GetComponent<Npc>();
		}
		public override TaskStatus OnUpdate()
		{
			var characterCondition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find (npc.character);
			targetVariable.SetValue (characterCondition.CafeArrivalTime);
			return TaskStatus.Success;
		}
	}
}
