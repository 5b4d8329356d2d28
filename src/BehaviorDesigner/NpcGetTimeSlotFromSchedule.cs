/*
 * Action that reads a time slot from the Npc's navigation schedule into the shared result, either
 * the slot found for a given state or the one active at the current game time.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using System;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	public class NpcGetTimeSlotFromSchedule : Action
	{
		public NpcState state;
		public SharedTimeSlot result;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			if (npc == null)
			{
				return TaskStatus.Failure;
			}

			NpcNavigationSchedule schedule = npc.navigationSchedule;

			if (schedule == null)
			{
				return TaskStatus.Failure;
			}

			// With a state set, the lookup is by state; otherwise by current game time, and if no
			// slot covers that time the result keeps its previous value while the task still
			// succeeds.
			if (state != null)
			{
				result.Value = schedule.FindTimeSlot(state);
			}
			else
			{
				NpcNavigationScheduleSlot slot = schedule.Find(GameTimer.Instance.GameTime);

				if (slot != null)
				{
					result.Value = slot.timeSlot;
				}
			}

			return TaskStatus.Success;
		}
	}
}
