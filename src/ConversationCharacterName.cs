/*
 * Overrides the name a character goes by (for example before it has introduced itself). While
 * enabled it is registered with the character of the ConversationActor on the same object, and
 * the character reports NameTextID instead of its own name.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class ConversationCharacterName : MonoBehaviour
	{
		[SerializeField]
		private string nameTextID = string.Empty;

		private Character character;

		public string NameTextID
		{
			get { return this.nameTextID; }
			set { this.nameTextID = value; }
		}

		private void OnEnable()
		{
			var actor = this.GetComponent<ConversationActor>();
			this.character = (actor != null) ? actor.character : null;
			if (this.character != null)
			{
				this.character.SetCharacterName(this);
			}
		}

		private void OnDisable()
		{
			if (this.character != null)
			{
				this.character.SetCharacterName(null);
				this.character = null;
			}
		}
	}
}
