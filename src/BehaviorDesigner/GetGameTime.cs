/*
 * Behavior tree action that stores the GameTimer's current game time in a shared variable and
 * always succeeds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using System;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("現在時間取得")]
	public class GetGameTime : Action
	{
		public SharedGameTime targetVariable;

		public override TaskStatus OnUpdate()
		{
			// A new GameTime is built, so the variable holds its own instance rather than the
			// timer's.
			targetVariable.SetValue (new GameTime (SingletonMonoBehaviour<GameTimer>.Instance.GameTime));
			return TaskStatus.Success;
		}
	}
}
