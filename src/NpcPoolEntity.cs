/*
 * The runtime side of an NpcPool: the NPC copies, each either spawned (in use) or despawned
 * (inactive and free).
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN
{
	public class NpcPoolEntity : MonoBehaviour
	{
		private List<Npc> npcs = new List<Npc>();

		public NpcPool npcPool { get; private set; }

		/// <summary>
		/// True when every NPC of the pool is in use.
		/// </summary>
		public bool Empty
		{
			get { return this.FindFree() == null; }
		}

		public void Initialize(NpcPool pool)
		{
			this.npcPool = pool;
			if (pool.npcPrefab == null)
			{
				Debug.LogError("NpcPool has no prefab. " + pool.name);
				return;
			}
			for (int i = 0; i < pool.poolSize; i++)
			{
				var obj = Instantiate(pool.npcPrefab, this.transform);
				obj.name = pool.npcPrefab.name + i;
				var npc = obj.GetComponent<Npc>();
				npc.SetPool(this);
				obj.SetActive(false);
				this.npcs.Add(npc);
			}
		}

		/// <summary>
		/// A free NPC of the pool, or null.
		/// </summary>
		public Npc FindFree()
		{
			foreach (var npc in this.npcs)
			{
				if (npc != null && npc.IsDespawned)
				{
					return npc;
				}
			}
			return null;
		}

		/// <summary>
		/// Number of NPCs in use whose current point lies in the given navigation scene.
		/// </summary>
		public int GetActiveSceneObjectCount(NpcNavigationScene scene)
		{
			int count = 0;
			foreach (var npc in this.npcs)
			{
				if (npc == null || npc.IsDespawned || npc.currentPoint == null || npc.currentPoint.area == null)
				{
					continue;
				}
				if (npc.currentPoint.Scene == scene)
				{
					count++;
				}
			}
			return count;
		}
	}
}
