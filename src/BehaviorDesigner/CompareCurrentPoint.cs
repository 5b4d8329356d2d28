/*
 * Conditional task that succeeds only when the Npc's current navigation point is the same as the
 * shared point variable; any other point gives Failure.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPC現在位置比較")]
	public class CompareCurrentPoint : Conditional
	{
		public SharedNpcNavigationPoint point;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			if (npc.currentPoint == point.Value)
			{
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
