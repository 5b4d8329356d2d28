/*
 * Marks a tree the current dragon can tackle to shake down food. Start caches the
 * FieldActionShakeTree and the drop condition. Update checks the gates inline and, when the dragon
 * is close, issues a Tackle AttackInstructions, subscribes to attackActionCallback and fires the
 * tree's trigger. Each finished attack spawns a drop at a randomized position, and because the
 * object is not destroyed the tree can be shaken again until its condition runs out of fruit.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BRIMELIN
{
	public class DragonActionPointShakeTree : MonoBehaviour
	{
		protected void Start()
		{
			// FieldActionShakeTree is expected on this GameObject, since its GetTrigger is called
			// when an attack starts.
			fieldActionShakeTree = GetComponent<FieldActionShakeTree>();
			FieldDropItemParam component = GetComponent<FieldDropItemParam>();
			if (component.SpawnPoint)
			{
				fieldDropItemCondition = SingletonMonoBehaviour<FieldDropItemConditionRepository>.Instance.GetCondition(component.SpawnPoint);
			}
		}

		protected void OnDestroy()
		{
			if (SingletonMonoBehaviour<DragonStatus>.Instance)
			{
				DragonAIController currentDragonAIController = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
				if (currentDragonAIController)
				{
					currentDragonAIController.attackActionCallback.RemoveListener(OnDragonActionFinished);
				}
			}
		}

		protected void Update()
		{
			DragonAIController dragonAIController = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
			if (dragonAIController == null)
			{
				return;
			}
			if (isRequestRemoveListener)
			{
				dragonAIController.attackActionCallback.RemoveListener(OnDragonActionFinished);
				isRequestRemoveListener = false;
			}
			if (isRunning)
			{
				if (!dragonAIController.enabled || dragonAIController.CurrentState != DragonAIController.State.FieldObjectAttack)
				{
					dragonAIController.attackActionCallback.RemoveListener(OnDragonActionFinished);
					isRunning = false;
				}
			}
			else
			{
				// Gates checked in order: fruit remains, the dragon is not tired, the phase is not
				// Baby, and the dragon is in FindDragonAutoAction without the search-only
				// restriction.
				if (fieldDropItemCondition != null && fieldDropItemCondition.IsEmptyFruitsForDragon())
				{
					return;
				}
				if (SingletonMonoBehaviour<DragonStatus>.Instance.IsTired)
				{
					return;
				}
				if (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Baby)
				{
					return;
				}
				if (dragonAIController.CurrentState != DragonAIController.State.FindDragonAutoAction || dragonAIController.IsFindAutoActionSearchOnly)
				{
					return;
				}
				if (Vector3.Distance(base.transform.position, dragonAIController.transform.position) < dragonFindDistance)
				{
					Vector3 moveVector = dragonMovePoint.transform.position - base.transform.position;
					dragonAIController.AttackInstructions(base.transform, moveVector, dragonMovePointAreaSize, DragonAIController.AttackType.Tackle, false);
					dragonAIController.attackActionCallback.AddListener(OnDragonActionFinished);
					// The tree's own trigger fires as soon as the attack is ordered, not when it
					// finishes.
					fieldActionShakeTree.GetTrigger();
					isRunning = true;
				}
			}
		}

		public void OnDragonActionFinished()
		{
			if (fieldDropItemCondition != null && !fieldDropItemCondition.IsEmptyFruitsForDragon() && generateObject)
			{
				// Random horizontal scatter; with generatePositionRandomRange (0.5,0,1), the x
				// offset falls in -0.5 to 0.5 and the z offset in -1 to 1, while height comes only
				// from generatePositionOffset.
				float offsetX = Random.Range(0f - generatePositionRandomRange.x, generatePositionRandomRange.x);
				float offsetZ = Random.Range(0f - generatePositionRandomRange.z, generatePositionRandomRange.z);
				Vector3 position = base.transform.position + generatePositionOffset + new Vector3(offsetX, 0f, offsetZ);
				GameObject gameObject = Object.Instantiate(generateObject, position, base.transform.rotation);
				// Parented to this object's parent rather than to the tree.
				gameObject.transform.SetParent(base.transform.parent);
				FoodstuffSpawner component = gameObject.GetComponent<FoodstuffSpawner>();
				component.SpawnPoint = fieldDropItemCondition.SpawnPoint.spawnPoint;
				component.ExtendedDays = SingletonMonoBehaviour<DragonStatus>.Instance.GetDropItemExtendedDays();
				fieldDropItemCondition.PickFruitsForDragon();
			}
			// The listener stays until the next Update removes it, and clearing isRunning lets the
			// tree start another attack.
			isRequestRemoveListener = true;
			isRunning = false;
		}

		[SerializeField]
		private float dragonFindDistance = 4f;

		[SerializeField]
		private GameObject dragonMovePoint;

		[SerializeField]
		private float dragonMovePointAreaSize;

		[SerializeField]
		private GameObject generateObject;

		[SerializeField]
		private Vector3 generatePositionOffset;

		[SerializeField]
		private Vector3 generatePositionRandomRange;

		private bool isRunning;

		private FieldActionShakeTree fieldActionShakeTree;

		private static int GetParamNameHash = Animator.StringToHash("dragonNo");

		private FieldDropItemCondition fieldDropItemCondition;

		private bool isRequestRemoveListener;
	}
}
