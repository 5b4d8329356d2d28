/*
 * Ties a GameObject to the Character it plays. While enabled the actor is registered with its
 * character, which then answers GetGameObject with the registered actor of highest priority.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class ConversationActor : MonoBehaviour
	{
		/// <summary>
		/// Who is looked for as the character's object; a higher value wins.
		/// </summary>
		public enum ActorPriority
		{
			Default,
			NpcAI,
			Event,
		}

		public Character character;

		public ActorPriority priority = ActorPriority.Default;

		/// <summary>
		/// Binds the actor to another character (null unbinds).
		/// </summary>
		public void SetCharacter(Character character)
		{
			if (this.character == character)
			{
				return;
			}
			this.Clear();
			this.character = character;
			if (this.character != null && this.isActiveAndEnabled)
			{
				this.character.AddActor(this);
			}
		}

		/// <summary>
		/// Unregisters the actor and unbinds its character.
		/// </summary>
		public void Clear()
		{
			if (this.character != null)
			{
				this.character.RemoveActor(this);
			}
			this.character = null;
		}

		protected virtual void OnEnable()
		{
			if (this.character != null)
			{
				this.character.AddActor(this);
			}
		}

		protected virtual void OnDisable()
		{
			if (this.character != null)
			{
				this.character.RemoveActor(this);
			}
		}
	}
}
