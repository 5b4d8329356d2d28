/*
 * Marks a spot where the current dragon can be sent to search and then bite, producing a food
 * drop. A coroutine waits for game-start loading, then reads FieldDropItemParam to find the drop
 * condition and the object to spawn. Update polls each frame. When idle, IsEnableAction passes and
 * the dragon is in range, it sends SearchInstructions toward dragonMovePoint and subscribes
 * OnDragonActionFinished to biteActionCallback. The callback spawns the drop and makes the dragon
 * bite it. The listener is removed on the next Update, when the dragon leaves FieldObjectSearch,
 * or on destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace BRIMELIN
{
	public class DragonActionPointCreepThroughHole : MonoBehaviour
	{
		protected void Start()
		{
			StartCoroutine(StartDragonActionPoint());
		}

		private IEnumerator StartDragonActionPoint()
		{
			// Until loading ends fieldDropItemCondition stays null, so IsEnableAction skips the
			// empty-fruit check and OnDragonActionFinished spawns nothing.
			while (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading)
			{
				yield return null;
			}
			FieldDropItemParam component = GetComponent<FieldDropItemParam>();
			if (component.SpawnPoint)
			{
				fieldDropItemCondition = SingletonMonoBehaviour<FieldDropItemConditionRepository>.Instance.GetCondition(component.SpawnPoint);
			}
			// The serialized generateObject is replaced only when the param supplies one.
			if (component.GenerateObject)
			{
				generateObject = component.GenerateObject;
			}
		}

		protected void Update()
		{
			DragonAIController dragonAIController = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
			if (dragonAIController == null)
			{
				return;
			}
			// Removal requested by OnDragonActionFinished happens here, on the frame after the
			// callback, rather than inside it.
			if (isRequestRemoveListener)
			{
				dragonAIController.biteActionCallback.RemoveListener(OnDragonActionFinished);
				isRequestRemoveListener = false;
			}
			if (isRunning)
			{
				// If the dragon is disabled or leaves FieldObjectSearch before finishing, the
				// action is dropped and the point can trigger again later.
				if (!dragonAIController.enabled || dragonAIController.CurrentState != DragonAIController.State.FieldObjectSearch)
				{
					dragonAIController.biteActionCallback.RemoveListener(OnDragonActionFinished);
					isRunning = false;
				}
			}
			else if (IsEnableAction() && Vector3.Distance(base.transform.position, dragonAIController.transform.position) < dragonFindDistance)
			{
				// Offset from this point to dragonMovePoint; for example, this at (2,0,0) and the
				// move point at (3,0,1) gives (1,0,1).
				Vector3 moveVector = dragonMovePoint.transform.position - base.transform.position;
				dragonAIController.SearchInstructions(base.transform, moveVector, dragonMovePointAreaSize);
				dragonAIController.biteActionCallback.AddListener(OnDragonActionFinished);
				isRunning = true;
			}
		}

		protected void OnDestroy()
		{
			// If nothing was subscribed, no cleanup is needed; the DragonStatus null check covers
			// teardown when the singleton is already gone.
			if (!isRunning && !isRequestRemoveListener)
			{
				return;
			}
			DragonStatus dragonStatus = SingletonMonoBehaviour<DragonStatus>.Instance;
			if (dragonStatus == null)
			{
				return;
			}
			DragonAIController dragonAIController = dragonStatus.GetCurrentDragonAIController();
			if (dragonAIController != null)
			{
				dragonAIController.biteActionCallback.RemoveListener(OnDragonActionFinished);
			}
			isRunning = false;
			isRequestRemoveListener = false;
		}

		private bool IsEnableAction()
		{
			if (SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragon() == null)
			{
				return false;
			}
			if (SingletonMonoBehaviour<DragonStatus>.Instance.IsTired)
			{
				return false;
			}
			DragonAIController currentDragonAIController = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
			if (currentDragonAIController == null)
			{
				return false;
			}
			if (currentDragonAIController.CurrentState == DragonAIController.State.FieldObjectSearch)
			{
				return false;
			}
			if (currentDragonAIController.IsBiting)
			{
				return false;
			}
			// Only dragons in FindDragonAutoAction that are not limited to attack-only auto
			// actions qualify, and below, only in the Baby or Boy phase.
			if (currentDragonAIController.CurrentState != DragonAIController.State.FindDragonAutoAction || currentDragonAIController.IsFindAutoActionAttackOnly)
			{
				return false;
			}
			if (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase != DragonStatus.DragonPhase.Baby && SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase != DragonStatus.DragonPhase.Boy)
			{
				return false;
			}
			if (fieldDropItemCondition != null && fieldDropItemCondition.IsEmptyFruitsForDragon())
			{
				return false;
			}
			return true;
		}

		public void OnDragonActionFinished()
		{
			DragonAIController currentDragonAIController = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
			// A drop is spawned and bitten only if a condition exists, it still has fruit and
			// generateObject is set; PickFruitsForDragon then uses up that fruit.
			if (fieldDropItemCondition != null && !fieldDropItemCondition.IsEmptyFruitsForDragon() && generateObject)
			{
				Vector3 position = base.transform.position;
				GameObject gameObject = Object.Instantiate(generateObject, position, base.transform.rotation);
				FoodstuffSpawner component = gameObject.GetComponent<FoodstuffSpawner>();
				component.SpawnPoint = fieldDropItemCondition.SpawnPoint.spawnPoint;
				component.ExtendedDays = SingletonMonoBehaviour<DragonStatus>.Instance.GetDropItemExtendedDays();
				fieldDropItemCondition.PickFruitsForDragon();
				currentDragonAIController.Bite(gameObject);
			}
			isRequestRemoveListener = true;
			isRunning = false;
		}

		[SerializeField]
		private float dragonFindDistance = 4f;

		[SerializeField]
		private float dragonMovePointAreaSize;

		[SerializeField]
		private GameObject dragonMovePoint;

		[SerializeField]
		private GameObject generateObject;

		private bool isRunning;

		private FieldDropItemCondition fieldDropItemCondition;

		private bool isRequestRemoveListener;
	}
}
