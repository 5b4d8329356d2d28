/*
 * Action task that compares two shared NpcState variables and returns Success when they hold equal
 * values, Failure otherwise; it reads nothing from the Npc itself.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPC用 ステータス比較 ")]
	public class CompareNpcState : Action
	{
		public SharedNpcState variable;
		public SharedNpcState compareTo;

		public override TaskStatus OnUpdate()
		{
			if (variable.Value == compareTo.Value)
			{
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
