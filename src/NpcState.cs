/*
 * One state of an NPC's behaviour (waiting for an order, eating, walking...). Npc keeps the current
 * one and runs the behaviour-tree sequence that matches it; the fields say how the NPC looks and
 * what the player may do while it is in this state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcState")]
	public class NpcState : ScriptableObject
	{
		/// <summary>
		/// Visibility of one attachment mesh while an animation of this state plays.
		/// </summary>
		[System.Serializable]
		public class AttachmentState
		{
			public string meshName;
			public bool visible;
		}

		/// <summary>
		/// Idle animation in this state; empty keeps the default ("@Idle01", or "@Sit" when seated).
		/// </summary>
		public string idleAnimationName;
		public AttachmentState[] idleAttatchments;

		/// <summary>
		/// Move animation in this state; empty keeps the default.
		/// </summary>
		public string moveAnimationName;
		public AttachmentState[] moveAttatchments;

		/// <summary>
		/// The NPC sits down when its current point is a seat.
		/// </summary>
		public bool sitting;

		/// <summary>
		/// Turns the NPC's field action (talk, take order...) off in this state.
		/// </summary>
		public bool disableFieldAction;

		/// <summary>
		/// Text ID of the action guide shown while the player can work on this NPC.
		/// </summary>
		public string actionTextID;

		/// <summary>
		/// Daily conversation blocks this state adds to the candidates (SelectionNpcState).
		/// </summary>
		public List<NpcConversationBase> conversations;
	}
}
