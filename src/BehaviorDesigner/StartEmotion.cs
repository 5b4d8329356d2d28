/*
 * Behavior tree action that spawns the configured emotion effect on this object and sets whether
 * it loops.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BRIMELIN.BehaviorDesigner
{
	[TaskCategory("BRIMELIN")]
	[TaskDescription("感情表現")]
	public class StartEmotion : Action
	{
		public SharedEmotionEffect emotionEffect;
		public bool loop;
		private Npc npc;

		public override void OnStart()
		{
			npc = GetComponent<Npc>();
		}

		public override TaskStatus OnUpdate()
		{
			// An NPC that is not in a playing scene skips the effect but still succeeds; an object
			// with no Npc always plays it.
			if (npc != null && !npc.ExistPlayingScene)
			{
				return TaskStatus.Success;
			}
			var effect = emotionEffect.Value.InstantiateEffect (gameObject);
			var effectEntity = effect.GetComponent<EmotionEffectEntity> ();
			effectEntity.SetLoop (loop);
			return TaskStatus.Success;
		}
	}
}
