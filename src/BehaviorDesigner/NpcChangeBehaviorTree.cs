/*
 * Action that tells the Npc to switch to the behavior tree with the given name, passing the shared
 * next state along, and returns Success immediately.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("実行ツリー変更")]
	public class NpcChangeBehaviorTree : Action
	{
		public string behaviorTreeName;
		public SharedNpcState nextState;

		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			npc.ChangeBehaviorTree(behaviorTreeName, nextState.Value);
			return TaskStatus.Success;
		}
	}
}
