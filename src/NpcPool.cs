/*
 * The definition of an NPC pool: which prefab and how many copies. The copies live in an
 * NpcPoolEntity, made the first time the pool is used (under NpcSystem when there is one) and
 * made again if it has been destroyed.
 */
using UnityEngine;

namespace BRIMELIN
{
	[CreateAssetMenu(menuName = "BRIMELIN/NpcAI/NpcPool")]
	public class NpcPool : ScriptableObject
	{
		/// <summary>
		/// NPC prefab (with Npc, NavMeshAgent, behaviour trees...).
		/// </summary>
		public GameObject npcPrefab;

		/// <summary>
		/// Number of NPCs the pool holds; spawning fails once all are out.
		/// </summary>
		public int poolSize = 10;

		private NpcPoolEntity entity;

		public NpcPoolEntity GetPoolEntity()
		{
			if (this.entity == null)
			{
				var obj = new GameObject("NpcPool(" + this.name + ")");
				var system = SingletonMonoBehaviour<NpcSystem>.Instance;
				if (system != null)
				{
					obj.transform.SetParent(system.transform, false);
				}
				this.entity = obj.AddComponent<NpcPoolEntity>();
				this.entity.Initialize(this);
			}
			return this.entity;
		}
	}
}
