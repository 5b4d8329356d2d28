/*
 * Composite that picks one child by the Npc's current state: it runs the first NpcStateSequence
 * child whose state matches. Children of other types and non-matching sequences are skipped, and
 * if none match, the first child runs.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine.Assertions;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPCステータス毎シーケンサー NpcStateSelectorと合わせて使う")]
	public class NpcStateSelector : Composite
	{
		private TaskStatus executionStatus = TaskStatus.Inactive;
		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
			base.OnStart();
		}

		public override int CurrentChildIndex()
		{
			var state = npc.state;
			int result = 0;
			// Example: children [A with state Idle, B with state Walk] and Npc state Walk returns
			// 1; a state matching no child returns 0.
			for (int i = 0; i < children.Count; ++i)
			{
				var child = children[i] as NpcStateSequence;

				if (child == null)
				{
					continue;
				}

				if (child.state == state)
				{
					result = i;
					break;
				}
			}

			return result;
		}

		public override bool CanExecute()
		{
			// Stops being executable once a child succeeds; OnEnd and conditional aborts reset the
			// status to Inactive so it can run again.
			return children.Count > 0 && executionStatus != TaskStatus.Success;
		}

		public override void OnChildExecuted(TaskStatus childStatus)
		{
			executionStatus = childStatus;
		}

		public override void OnConditionalAbort(int childIndex)
		{
			executionStatus = TaskStatus.Inactive;
		}

		public override void OnEnd()
		{
			executionStatus = TaskStatus.Inactive;
		}
	}
}
