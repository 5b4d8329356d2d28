/*
 * Behavior tree action that empties the ordered-recipe list in this NPC's character condition and
 * always succeeds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("キャラクターの注文レシピをクリアする(今回来店分)")]
	public class ClearCharacterOrderedRecipe : Action
	{
		private Npc npc;

		public override void OnStart()
		{
			// OnUpdate relies on this, so the task's object must carry an Npc component.
			npc = GetComponent<Npc> ();
		}

		public override TaskStatus OnUpdate()
		{
			var character = npc.character;
			var characterCondition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find (character);
			characterCondition.OrderedRecipes.Clear ();

			return TaskStatus.Success;
		}
	}
}
