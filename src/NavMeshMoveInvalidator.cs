using UnityEngine;
using UnityEngine.AI;

namespace BRIMELIN
{
	/// <summary>
	/// Takes the player off the NavMesh while riding the dragon: the player's NavMeshAgent is
	/// switched off on mounting and put back, at the landing spot, on getting off.
	/// </summary>
	public class NavMeshMoveInvalidator : MonoBehaviour
	{
		private NavMeshAgent navMeshAgent;
		private bool agentEnabled;
		private bool riding;

		public void OnRideInDragon()
		{
			if (this.riding)
			{
				return;
			}
			this.riding = true;
			this.navMeshAgent = this.GetComponentInChildren<NavMeshAgent>();
			if (this.navMeshAgent != null)
			{
				this.agentEnabled = this.navMeshAgent.enabled;
				this.navMeshAgent.enabled = false;
			}
		}

		public void OnGetOffDragon()
		{
			if (!this.riding)
			{
				return;
			}
			this.riding = false;
			if (this.navMeshAgent != null && this.agentEnabled)
			{
				this.navMeshAgent.enabled = true;
				this.navMeshAgent.Warp(this.navMeshAgent.transform.position);
			}
		}
	}
}
