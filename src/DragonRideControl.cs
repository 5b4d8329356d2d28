using UnityEngine;

namespace BRIMELIN
{
	/// <summary>
	/// Getting on and off the dragon: the field action beside its <see cref="DragonRideControlManager"/>.
	/// On foot, while it is the action in reach, the action key gets on; while riding the same key gets off.
	/// It is no ride action, so that the dragon's flap stays free while riding: the manager does not offer
	/// it then, and it keeps itself active for as long as the player rides.
	/// </summary>
	public class DragonRideControl : FieldAction
	{
		private DragonRideControlManager dragonRideControlManager;

		private void Start()
		{
			this.dragonRideControlManager = this.GetComponent<DragonRideControlManager>();
		}

		private void Update()
		{
			if (this.dragonRideControlManager.IsDragonControl)
			{
				this.IsActive = true;
			}

			if (!this.IsActive)
			{
				return;
			}

			if (InputHelper.GetButtonDown(InputAlias.Action))
			{
				this.IsActive = false;
				this.dragonRideControlManager.ChangeControl();
			}
		}
	}
}
