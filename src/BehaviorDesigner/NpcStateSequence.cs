/*
 * Sequence that carries the NpcState it handles for NpcStateSelector and shows that state's name,
 * or "None", as its node comment in the editor.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine.Assertions;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPCステータス毎シーケンサー NpcStateSelectorと合わせて使う")]
	public class NpcStateSequence : Sequence
	{
		public NpcState state;

		public override void OnDrawGizmos()
		{
			base.OnDrawGizmos();

			if (state != null)
			{
				NodeData.Comment = state.name;
			}
			else
			{
				NodeData.Comment = "None";
			}
		}
	}
}
