/*
 * Spawns a pooled NPC as a given character: the NPC, its conversation actor and its conversation
 * trigger are bound to the character before the NPC starts, and the character's daily conversation
 * is instantiated on it.
 */
using UnityEngine;

namespace BRIMELIN
{
	public static class CharacterNpcSpawnService
	{
		/// <param name="holder">model prefab; null keeps the character's current holder</param>
		/// <param name="dailyConversationPrefab">conversation prefab; null uses the character's own</param>
		public static GameObject Spawn(NpcPool pool, Character character, NpcNavigationPoint point, string behaviorTreeName, NpcState state, GameObject holder = null, GameObject dailyConversationPrefab = null)
		{
			if (holder == null && character != null)
			{
				holder = character.GetCurrentHolder();
			}
			if (dailyConversationPrefab == null && character != null)
			{
				dailyConversationPrefab = character.dailyConversationPrefab;
			}

			return NpcSystem.Spawn(pool, point, behaviorTreeName, state, holder, npc =>
			{
				npc.character = character;

				var actor = npc.GetComponent<ConversationActor>();
				if (actor != null)
				{
					actor.SetCharacter(character);
				}

				var trigger = npc.GetComponent<ConversationTrigger>();
				if (trigger != null)
				{
					trigger.conversationPrefab = dailyConversationPrefab;
					trigger.InstantiateConversationObject();
				}
			});
		}
	}
}
