/*
 * Marks grass the current dragon can cut with a Shake attack, yielding a food drop. Start reads
 * the drop condition from FieldDropItemParam and shows modelPrefab as a child unless the spawn
 * point's fruit is already used up. Update follows a poll, instruct and subscribe pattern on
 * attackActionCallback, using an approach area size chosen by dragon phase. When the attack
 * finishes, a coroutine plays an effect and sound, spawns the drop after 0.2 seconds, and destroys
 * this GameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace BRIMELIN
{
	public class DragonActionPointCutGrass : MonoBehaviour
	{
		public GameObject ModelPrefab => modelPrefab;

		protected void Start()
		{
			FieldDropItemParam component = GetComponent<FieldDropItemParam>();
			if (component.SpawnPoint)
			{
				fieldDropItemCondition = SingletonMonoBehaviour<FieldDropItemConditionRepository>.Instance.GetCondition(component.SpawnPoint);
			}
			// With no fruit left no model is created, and IsEnableAction will also refuse the
			// action.
			if (fieldDropItemCondition != null && fieldDropItemCondition.IsEmptyFruitsForDragon())
			{
				return;
			}
			if (modelPrefab)
			{
				Object.Instantiate(modelPrefab, base.transform.position, base.transform.rotation, base.transform);
			}
		}

		protected void OnDestroy()
		{
			// Unsubscribes on destroy, including after DragonActionEndEvent destroys this
			// GameObject.
			if (SingletonMonoBehaviour<DragonStatus>.CheckInstance)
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
			else if (IsEnableAction() && Vector3.Distance(base.transform.position, dragonAIController.transform.position) < dragonFindDistance)
			{
				Vector3 moveVector = dragonMovePoint.transform.position - base.transform.position;
				// Area size is indexed by the phase's integer value; with the default array, phase
				// value 2 picks 0.75, and the array has four entries, so the value must be 0 to 3.
				dragonAIController.AttackInstructions(base.transform, moveVector, dragonMovePointAreaSize[(int)SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase], DragonAIController.AttackType.Shake, false);
				dragonAIController.attackActionCallback.AddListener(OnDragonActionFinished);
				isRunning = true;
			}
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
			// Requires FindDragonAutoAction without the search-only restriction, and below, a
			// phase other than Baby.
			if (currentDragonAIController.CurrentState != DragonAIController.State.FindDragonAutoAction || currentDragonAIController.IsFindAutoActionSearchOnly)
			{
				return false;
			}
			if (currentDragonAIController.CurrentState == DragonAIController.State.FieldObjectAttack)
			{
				return false;
			}
			if (currentDragonAIController.IsBiting)
			{
				return false;
			}
			if (SingletonMonoBehaviour<DragonStatus>.Instance.CurrentDragonPhase == DragonStatus.DragonPhase.Baby)
			{
				return false;
			}
			if (fieldDropItemCondition != null && fieldDropItemCondition.IsEmptyFruitsForDragon())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The coroutine starts now while listener removal waits for the next Update;
		/// isEndEventRunning keeps a repeated callback from running the end sequence twice.
		/// </summary>
		public void OnDragonActionFinished()
		{
			isRunning = false;
			StartCoroutine(DragonActionEndEvent());
			isRequestRemoveListener = true;
		}

		private IEnumerator DragonActionEndEvent()
		{
			if (isEndEventRunning)
			{
				yield break;
			}
			isEndEventRunning = true;
			Object.Instantiate(breakEffectPrefab, base.transform.position, base.transform.rotation);
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, SEPlayer.Key.kFieldMowing);
			// The drop appears 0.2 seconds after the break effect and mowing sound.
			yield return new WaitForSeconds(0.2f);
			DragonAIController currentDragonAIController = SingletonMonoBehaviour<DragonStatus>.Instance.GetCurrentDragonAIController();
			if (fieldDropItemCondition != null && !fieldDropItemCondition.IsEmptyFruitsForDragon() && generateObject)
			{
				Vector3 position = base.transform.position;
				GameObject gameObject = Object.Instantiate(generateObject, position, base.transform.rotation);
				// Parenting to this object's parent keeps the drop alive when this GameObject is
				// destroyed below.
				gameObject.transform.SetParent(base.transform.parent);
				FoodstuffSpawner component = gameObject.GetComponent<FoodstuffSpawner>();
				component.SpawnPoint = fieldDropItemCondition.SpawnPoint.spawnPoint;
				component.ExtendedDays = SingletonMonoBehaviour<DragonStatus>.Instance.GetDropItemExtendedDays();
				fieldDropItemCondition.PickFruitsForDragon();
			}
			Object.Destroy(base.gameObject);
		}

		[SerializeField]
		private GameObject modelPrefab;

		[SerializeField]
		private GameObject dragonMovePoint;

		/// <summary>
		/// Approach area size for each dragon phase value from 0 to 3.
		/// </summary>
		[SerializeField]
		private float[] dragonMovePointAreaSize = new float[4]
		{
			0f,
			0.5f,
			0.75f,
			1f
		};

		[SerializeField]
		private float dragonFindDistance = 4f;

		[SerializeField]
		private GameObject breakEffectPrefab;

		[SerializeField]
		private GameObject generateObject;

		private bool isRunning;

		/// <summary>
		/// Set once and never cleared, since the object is destroyed at the end of the sequence.
		/// </summary>
		private bool isEndEventRunning;

		private FieldDropItemCondition fieldDropItemCondition;

		private bool isRequestRemoveListener;
	}
}
