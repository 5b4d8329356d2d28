/*
 * Publishes an NPC's state to the cafe: PlayableCafeWorks keeps every enabled subject to find the
 * customer an order belongs to, and the player's actions check State. The subject also owns the
 * icon over the NPC (CafeStateUI): customer states the player can act on show theirs (waiting for
 * an order, waiting for the dish, dish eaten), and others can put one up with CreateStateUI (a
 * staff member's failure). The icon is hidden while the NPC is out of the playing scene.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class NpcStateSubject : MonoBehaviour
	{
		private GameObject stateUIObj;
		private bool stateDrivenUI;
		private bool activeUI;
		private bool enableSubject = true;
		private bool registered;

		public Npc Npc { get; private set; }

		public OrderContractor OrderContractor { get; private set; }

		public NpcState State { get; private set; }

		private void Awake()
		{
			this.Npc = this.GetComponent<Npc>();
			this.OrderContractor = this.GetComponent<OrderContractor>();
		}

		private void OnEnable()
		{
			var works = SingletonMonoBehaviour<PlayableCafeWorks>.Instance;
			if (works != null)
			{
				works.RegistSubject(this);
				this.registered = true;
			}
			// A pooled NPC is given its first state before it is enabled.
			if (this.Npc != null && this.Npc.GetState() != this.State)
			{
				this.ChangeState(this.Npc.GetState());
			}
		}

		private void OnDisable()
		{
			if (this.registered && !PlayableCafeWorks.IsNullInstance)
			{
				PlayableCafeWorks.Instance.UnregistSubject(this);
			}
			this.registered = false;
		}

		private void OnDestroy()
		{
			this.DestroyStateUI();
		}

		public void ChangeState(NpcState state)
		{
			this.State = state;

			CafeStateUI.State icon = this.StateIcon(state);
			if (icon != CafeStateUI.State.None)
			{
				this.CreateStateUI(icon);
				this.stateDrivenUI = true;
			}
			else if (this.stateDrivenUI)
			{
				this.DestroyStateUI();
			}
		}

		/// <summary>
		/// Enables or disables the subject with the NPC's other objects (false while the NPC is off the playing scene).
		/// </summary>
		public void SetEnable(bool enable)
		{
			this.enableSubject = enable;
			this.RefreshUI();
		}

		public void SetActiveUI(bool active)
		{
			this.activeUI = active;
			this.RefreshUI();
		}

		/// <summary>
		/// Shows the icon over the NPC, making it if needed.
		/// </summary>
		public void CreateStateUI(CafeStateUI.State state)
		{
			if (this.stateUIObj == null)
			{
				var works = SingletonMonoBehaviour<PlayableCafeWorks>.Instance;
				if (works == null || works.StateUIPrefab == null)
				{
					return;
				}
				this.stateUIObj = Instantiate(works.StateUIPrefab, this.transform.position, Quaternion.identity, this.transform);
				this.stateUIObj.GetComponent<CafeStateUI>().SetFollowTarget(this.transform);
			}
			this.stateDrivenUI = false;
			this.activeUI = true;
			this.RefreshUI();
			this.stateUIObj.GetComponent<CafeStateUI>().SetState(state);
		}

		public void DestroyStateUI()
		{
			if (this.stateUIObj != null)
			{
				Destroy(this.stateUIObj);
			}
			this.stateUIObj = null;
			this.stateDrivenUI = false;
			this.activeUI = false;
		}

		private void RefreshUI()
		{
			if (this.stateUIObj != null)
			{
				this.stateUIObj.SetActive(this.enableSubject && this.activeUI);
			}
		}

		private CafeStateUI.State StateIcon(NpcState state)
		{
			var works = SingletonMonoBehaviour<PlayableCafeWorks>.Instance;
			if (works == null || state == null)
			{
				return CafeStateUI.State.None;
			}
			if (state == works.StateWaitOrder)
			{
				return CafeStateUI.State.Order;
			}
			if (state == works.StateWaitDish)
			{
				return CafeStateUI.State.Dish;
			}
			if (state == works.StateDishAte)
			{
				return CafeStateUI.State.Clean;
			}
			return CafeStateUI.State.None;
		}
	}
}
