/*
 * Behavior tree action that writes the LastAteTime recorded for this NPC's character into a shared
 * GameTime variable and always succeeds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("キャラクターが食べた時間を取得")]
	public class GetCharacterLastAteTime : Action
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
			targetVariable.SetValue (characterCondition.LastAteTime);
			return TaskStatus.Success;
		}
	}
}
