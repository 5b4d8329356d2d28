/*
 * A named signal between NPCs: one NPC waits for it (Npc.StartWaitNotify) and another sends it
 * (NpcSentNotify). Only its identity matters.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcNotify")]
	public class NpcNotify : ScriptableObject
	{
	}
}
