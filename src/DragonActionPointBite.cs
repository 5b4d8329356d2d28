/*
 * Each frame, waits until the current dragon is not tired, is in the FindDragonBiteAction state
 * and is closer than dragonFindDistance, then orders it to approach and bite this transform.
 */
using BRIMELIN;
using UnityEngine;

namespace BRIMELIN
{
	public class DragonActionPointBite : MonoBehaviour
	{
		protected void Update()
		{
			DragonAIController dragonAIController = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
			if (dragonAIController == null)
			{
				return;
			}
			if (SingletonMonoBehaviour<DragonStatus>.Instance.IsTired)
			{
				return;
			}
			if (dragonAIController.CurrentState != DragonAIController.State.FindDragonBiteAction)
			{
				return;
			}
			if (Vector3.Distance(base.transform.position, dragonAIController.transform.position) < dragonFindDistance)
			{
				dragonAIController.ApproachAndBiteInstructions(base.transform, Vector3.zero, dragonMovePointAreaSize);
				// Removing this component makes the bite order fire once.
				Object.Destroy(this);
			}
		}
		[SerializeField]
		private float dragonMovePointAreaSize;
		[SerializeField]
		private float dragonFindDistance = 4f;
	}
}
