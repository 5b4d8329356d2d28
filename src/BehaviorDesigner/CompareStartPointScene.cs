/*
 * Conditional that checks the navigation scene of the Npc's start point against the configured
 * scene field.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPC用開始地点のシーン比較")]
	public class CompareStartPointScene : Conditional
	{
		public NpcNavigationScene scene;

		public override TaskStatus OnUpdate()
		{
			Npc npc = GetComponent<Npc>();

			// With no start point, the check succeeds only when no scene is configured either, so
			// leaving scene unset matches an Npc without a start point.
			if (npc.startPoint == null)
			{
				if (scene == null)
				{
					return TaskStatus.Success;
				}

				return TaskStatus.Failure;
			}

			if (npc.startPoint.Scene == scene)
			{
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
