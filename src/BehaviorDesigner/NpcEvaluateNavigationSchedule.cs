/*
 * Action that evaluates a navigation schedule at the current game time and writes the chosen point
 * and state into shared variables. The schedule comes from the shared variable if set, otherwise
 * from the Npc's own schedule.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("タイムスケジュールの評価結果をえる。")]
	public class NpcEvaluateNavigationSchedule : Action
	{
		public SharedNpcNavigationSchedule schedule;
		public SharedNpcNavigationPoint resultPoint;
		public SharedNpcState resultState;

		public override TaskStatus OnUpdate()
		{
			Npc npc = GetComponent<Npc>();

			Occupier occupier = GetComponent<Occupier>();

			// Requires both an Occupier component and a character on the Npc before any schedule
			// is evaluated.
			if (occupier == null)
			{
				return TaskStatus.Failure;
			}

			if (npc.character == null)
			{
				return TaskStatus.Failure;
			}

			// Fails early when neither source provides a schedule; when both exist, the shared
			// variable is used.
			if (npc.navigationSchedule == null && schedule.Value == null)
			{
				return TaskStatus.Failure;
			}

			NpcNavigationSchedule scheduleInstance = schedule.Value;
			if (scheduleInstance == null)
			{
				scheduleInstance = npc.navigationSchedule;

				if (scheduleInstance == null)
				{
					return TaskStatus.Failure;
				}
			}

			NpcNavigationScheduleResult sres = scheduleInstance.ChoiceNavigetionPoint(GameTimer.Instance.GameTime, null);

			// Both outputs come from the same evaluation, so the written point and state belong
			// together.
			resultState.Value = sres.state;
			resultPoint.Value = sres.navigationPoint;
			
			return TaskStatus.Success;
		}
	}
}
