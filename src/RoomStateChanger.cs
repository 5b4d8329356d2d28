/*
 * Locks a room entrance while its owner NPC is in one of the lockState states and unlocks it
 * otherwise. Each Update waits for both spawner singletons and resolves the owner once. After that
 * it rewrites IsLocked only when the owner is first found or when the NPC's state changes.
 */
namespace BRIMELIN
{
	using UnityEngine;

	public class RoomStateChanger : MonoBehaviour
	{
		Npc ownerNpc;

		[ImportableObjectReferenceAttribute]
		[SerializeField]
		Character roomOwner;

		[SerializeField]	private NpcState[] lockState;
		[SerializeField]	private FieldActionRoomEntrance entrance;
		
		private NpcState previousState;

		private void Update()
		{
			if (SingletonMonoBehaviour<SojournCustomerSpawner>.IsNullInstance)
			{
				return;
			}

			if (SingletonMonoBehaviour<NpcExistSpanActivator>.IsNullInstance)
			{
				return;
			}
			
			bool justFound = false;
			if (ownerNpc == null)
			{
				if ( !GetNpc())
				{
					return;
				}
				previousState = ownerNpc.state;
				justFound = true;
			}

			if (!justFound && ownerNpc.state == previousState)
			{
				return;
			}

			previousState = ownerNpc.state;

			foreach (var state in lockState)
			{
				if (ownerNpc.state == state)
				{
					entrance.IsLocked = true;
					return;
				}
			}
			entrance.IsLocked = false;
		}
		
		bool GetNpc()
		{
			if (roomOwner == null)
			{
				// Without a roomOwner, the current sojourning customer is treated as the owner.
				var npc = SingletonMonoBehaviour<SojournCustomerSpawner>.Instance.SojournNpc;
				if(npc == null || npc.character == null)
				{
					return false;
				}
				ownerNpc = npc;
				return true;
			}

			var list = SingletonMonoBehaviour<NpcExistSpanActivator>.Instance.entities;
			// Otherwise the first entity whose Npc has a matching Character becomes the owner; if
			// none is found, Update tries again next frame.
			foreach (var entity in list)
			{
				var npc = entity.gameObject.GetComponent<Npc>();
				if (npc == null)
				{
					continue;
				}
				
				if(npc.character == roomOwner)
				{
					ownerNpc = npc;
					return true;
				}
			}
			return false;
		}
	}
}
