using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// The helper's conversation actor (the player character not chosen). holderObject is the model
	/// holder it carries, swapped with the player's by ConversationService.ChangePlayerHolder.
	/// </summary>
	public class ConversationActorHelper : ConversationActor
	{
		public GameObject holderObject;
	}
}
