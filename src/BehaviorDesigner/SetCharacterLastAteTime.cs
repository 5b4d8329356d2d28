/*
 * Behavior tree action that checks the result of this NPC's order and, if the dish was eaten,
 * stamps the current game time as the character's last meal time.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("キャラクターが食べた時間を設定")]
	public class SetCharacterLastAteTime : Action
	{
		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			var contractor = GetComponent<OrderContractor> ();
			if (contractor == null)
			{
				Debug.LogError ("SetCharacterLastAteTime contractor is null");
				return TaskStatus.Failure;
			}
			var order =  contractor.FindOrder ();
			if (order == null)
			{
				Debug.LogError ("SetCharacterLastAteTime order not find");
				return TaskStatus.Failure;
			}
			// AteDish records the time. Unconfirmed logs an error and fails, because the order is
			// not settled yet. Any other result succeeds without changing the time.
			if (order.result == Order.OrderResult.AteDish)
			{
				var characterCondition = SingletonMonoBehaviour<CharacterConditionRepository>.Instance.Find (npc.character);
				characterCondition.LastAteTime = new GameTime (SingletonMonoBehaviour<GameTimer>.Instance.GameTime);
				return TaskStatus.Success;
			}
			if (order.result == Order.OrderResult.Unconfirmed)
			{
				Debug.LogError ("オーダー結果が未確定");
				return TaskStatus.Failure;
			}
			return TaskStatus.Success;
		}
	}
}
