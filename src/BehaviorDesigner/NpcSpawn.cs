/*
 * Action that spawns an Npc from a pool at a navigation point with a given behavior tree name and
 * starting state, storing the new GameObject in the shared result.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using System;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("NPC生成")]
	public class NpcSpawn : Action
	{
		public SharedNpcNavigationPoint spawnPoint;
		public SharedString behaviorTreeName;
		public SharedNpcState state;
		public NpcPool pool;
		public SharedGameObject result;

		public override TaskStatus OnUpdate()
		{
			GameObject spawnObject = NpcSystem.Spawn(pool, spawnPoint.Value, behaviorTreeName.Value, state.Value);
			// A null spawn result fails the task and leaves result untouched.
			if (spawnObject == null)
			{
				return TaskStatus.Failure;
			}
			result.SetValue(spawnObject);
			return TaskStatus.Success;
		}

		public override void OnReset()
		{
			result = null;
		}
	}

}
