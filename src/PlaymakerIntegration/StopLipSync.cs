/*
 * PlayMaker action that turns off automatic lip sync for a speaker: it looks for an
 * EventSceneAnimationChanger on the speaker or its children and sets IsAutoLipSync to false. A
 * missing speaker or component ends the action with nothing changed. Every path finishes on the
 * first update.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace BRIMELIN.PlaymakerIntegration
{
	[ActionCategory("BRIMELIN")]
	[Tooltip("会話イベント開始")]
	/// <summary>
	/// 口パク停止
	/// </summary>
	public class StopLipSync : FsmStateAction
	{

		/// <summary>
		/// 話し手のGameObjectを取得
		/// </summary>
		public FsmGameObject speaker;

		public override void Reset ()
		{
		}

		public override void OnEnter ()
		{
		}

		public override void OnUpdate ()
		{
			if (speaker.Value == null) 
			{
				Finish ();
				return;
			}

			// GetComponentInChildren checks the speaker itself first and then its active children,
			// returning the first match found.
			EventSceneAnimationChanger sac = speaker.Value.GetComponentInChildren<EventSceneAnimationChanger> ();
			if (sac == null) 
			{
				Finish ();
				return;
			}

			sac.IsAutoLipSync = false;

			Finish ();
		}
	}
}
