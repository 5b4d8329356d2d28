/*
 * Behavior tree action that sets the configured MealState on this NPC's character condition.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("食事中ステータスをセット")]
	public class SetMealState : Action
	{
		public MealState mealState;
		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			// 顧客状態を取得
			var characterCondition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find (npc.character);
			// A character with no condition is skipped but still reported as Success, so the tree
			// keeps going.
			if (characterCondition == null)
			{
				return TaskStatus.Success;
			}
			characterCondition.MealState = mealState;
			return TaskStatus.Success;
		}
	}
}
