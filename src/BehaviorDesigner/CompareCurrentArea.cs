/*
 * Conditional task that succeeds when the Npc on this GameObject currently stands at a point whose
 * area equals the shared area variable, and fails otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPC現在位置比較")]
	public class CompareCurrentArea : Conditional
	{
		public SharedNpcNavigationArea area;


		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			if (npc.currentPoint.area == area.Value)
			{
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
