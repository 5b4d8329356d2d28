/*
 * Makes the dragon turn its head to the player while the player is near. It drives the LookAtIK of
 * the dragon model, easing its weight in and out; callers disable this component (and zero the
 * weight) while an event animation has the head.
 */
using RootMotion.FinalIK;
using UnityEngine;

namespace BRIMELIN
{
	public class DragonFinalIKLookAt : MonoBehaviour
	{
		[SerializeField]
		private float lookAtDistance = 4.0f;

		[SerializeField]
		private float weightSpeed = 2.0f;

		private LookAtIK lookAtIK;

		private void LateUpdate()
		{
			if (this.lookAtIK == null)
			{
				this.lookAtIK = this.GetComponentInChildren<LookAtIK>();
				if (this.lookAtIK == null)
				{
					return;
				}
			}

			Transform target = null;
			PlayerController player = PlayerController.ActiveInstance;
			if (player != null && Vector3.Distance(player.transform.position, this.transform.position) <= this.lookAtDistance)
			{
				LookAtIK playerLookAtIK = player.GetComponentInChildren<LookAtIK>();
				target = (playerLookAtIK != null && playerLookAtIK.solver.head != null) ? playerLookAtIK.solver.head.transform : player.transform;
			}

			if (target != null)
			{
				this.lookAtIK.solver.target = target;
			}
			float weight = (target != null) ? 1.0f : 0.0f;
			float current = this.lookAtIK.solver.IKPositionWeight;
			float step = this.weightSpeed * Time.deltaTime;
			this.lookAtIK.solver.IKPositionWeight = (current < weight) ? Mathf.Min(current + step, weight) : Mathf.Max(current - step, weight);
		}
	}
}
