/*
 * A daily conversation block tied to an NpcState: while the speaker is in that state the block is
 * offered as a candidate.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcConversation")]
	public class NpcConversationBase : ScriptableObject
	{
		public string blockName;

		public virtual void OnSelectBlocks(Npc npc, ConversationSelector selector)
		{
			if (string.IsNullOrEmpty(this.blockName))
			{
				return;
			}
			selector.Selection(this.blockName);
		}
	}
}
