/*
 * Spawns pooled NPCs and puts them back, and resets the NPC world. A reset (on a new cafe morning,
 * after a story, or from the debug monitor) takes every NPC back to the start of its day:
 * quest NPCs and the lodger are taken out, every NPC drops its seat and order and pooled NPCs are
 * despawned (Npc.ResetGameTime), all orders are released, and then the quest NPCs and the lodger
 * for the current progress are put back. CustomerSpawner refills the customers afterwards.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class NpcSystem : SingletonMonoBehaviour<NpcSystem>
	{
		private bool resetRequested;

		/// <summary>
		/// Takes a free NPC from the pool and starts it at a point with a behaviour tree and state.
		/// A model prefab replaces the NPC's model. Returns null when the pool is used up.
		/// </summary>
		public static GameObject Spawn(NpcPool pool, NpcNavigationPoint point, string behaviorTreeName, NpcState state, GameObject modelPrefab = null)
		{
			return Spawn(pool, point, behaviorTreeName, state, modelPrefab, null);
		}

		/// <summary>
		/// As Spawn; setup runs on the NPC before it starts (CharacterNpcSpawnService sets the character there).
		/// </summary>
		public static GameObject Spawn(NpcPool pool, NpcNavigationPoint point, string behaviorTreeName, NpcState state, GameObject modelPrefab, System.Action<Npc> setup)
		{
			Npc npc = pool.GetPoolEntity().FindFree();
			if (npc == null)
			{
				Debug.LogWarning("NpcSystem.Spawn: pool is empty. " + pool.name);
				return null;
			}

			npc.transform.position = point.position;
			npc.transform.rotation = point.rotation;
			if (setup != null)
			{
				setup(npc);
			}
			npc.OnSpawn(point, behaviorTreeName, state, modelPrefab);
			return npc.gameObject;
		}

		/// <summary>
		/// Stops an NPC and returns it to its pool.
		/// </summary>
		public static void Despawn(Npc npc, NpcPool pool)
		{
			if (npc == null || npc.IsDespawned)
			{
				return;
			}
			// The NPC goes back to the pool it was taken from (Npc.SetPool); despawned, it is free again.
			npc.OnDespawn();
		}

		/// <summary>
		/// A seat for a dish served to the wrong table: another seat of the order's seat groups
		/// that a customer occupies, or the order's own seat when there is none.
		/// </summary>
		public NpcNavigationPoint FindMisstakeSaveSeat(Order order)
		{
			NpcNavigationPoint orderSeat = order.GetSeatNavigationPoint();
			if (orderSeat == null || orderSeat.groups == null)
			{
				return orderSeat;
			}

			var candidates = new System.Collections.Generic.List<NpcNavigationPoint>();
			var repository = SingletonMonoBehaviour<OccupiablePointConditionRepository>.Instance;
			foreach (var group in orderSeat.groups)
			{
				if (group == null) { continue; }
				foreach (var point in group.GetList())
				{
					if (point == orderSeat || !(point.option is Seat) || candidates.Contains(point)) { continue; }
					if (repository.Occupied(point))
					{
						candidates.Add(point);
					}
				}
			}
			if (candidates.Count == 0)
			{
				return orderSeat;
			}
			return candidates[Random.Range(0, candidates.Count)];
		}

		/// <summary>
		/// Asks for a reset; it runs on the next frame outside loading and conversations.
		/// </summary>
		public void StartNpcReset()
		{
			this.resetRequested = true;
		}

		private void Update()
		{
			if (!this.resetRequested)
			{
				return;
			}
			if (ConversationSequencer.InConversation)
			{
				return;
			}
			if (SceneSequencer.Instance != null && SceneSequencer.Instance.IsLoading)
			{
				return;
			}
			this.resetRequested = false;
			this.NpcResetImmediately();
		}

		public void NpcResetImmediately()
		{
			this.resetRequested = false;

			if (QuestNpcSpawner.Instance != null)
			{
				QuestNpcSpawner.Instance.DespawnQuestNpcsAll();
			}
			if (SojournCustomerSpawner.Instance != null)
			{
				SojournCustomerSpawner.Instance.DespawnSojournCustomer();
			}

			foreach (var npc in FindObjectsOfType<Npc>())
			{
				npc.ResetGameTime();
			}

			if (OrderRepository.Instance != null)
			{
				OrderRepository.Instance.ReleaseAll();
			}
			foreach (var entity in FindObjectsOfType<OrderListEntity>())
			{
				entity.ClearOrders();
			}
			if (PlayableCafeWorks.Instance != null)
			{
				PlayableCafeWorks.Instance.ClearOrder();
				PlayableCafeWorks.Instance.Status = PlayableCafeWorks.State.None;
			}
			this.OnQuestConversationAfter();
		}

		/// <summary>
		/// After a story that keeps the NPCs: quest NPCs and the lodger follow the new progress.
		/// </summary>
		public void OnQuestConversationAfter()
		{
			if (QuestNpcSpawner.Instance != null)
			{
				QuestNpcSpawner.Instance.DespawnQuestNpcs();
				QuestNpcSpawner.Instance.SpawnQuestNpcs();
			}
			if (SojournCustomerSpawner.Instance != null)
			{
				SojournCustomerSpawner.Instance.SpawnSojournCustomer();
			}
		}
	}
}
