using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// The player's conversation actor. holderObject is the model holder it carries, which
	/// ConversationService.ChangePlayerHolder swaps with the helper's.
	/// </summary>
	public class ConversationActorPlayer : ConversationActor
	{
		public GameObject holderObject;
	}
}
