/*
 * Gives out the foodstuffs of a spawn point on the map. A spawner placed in the field (its spawn
 * point set in the scene) shares the point's lasting condition in FoodstuffSpawnConditionRepository,
 * which refills it over the days. A spawner made at runtime (fruit dropped by a tree or an animal;
 * its creator sets SpawnPoint) has a condition of its own, filled once with one foodstuff when it
 * starts and removed with the object. Dragon manure used on an empty spawner improves its next
 * foodstuffs. Every foodstuff taken counts as picked up, which is what lets the farm grow it.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
	public class FoodstuffSpawner : MonoBehaviour
	{
		[SerializeField, ImportableObjectReference]
		private FoodstuffSpawnPoint spawnPoint;

		private bool isDynamicSpawn;
		private int extendedDays;
		private FoodstuffSpawnCondition condition;
		private FoodstuffSpawnKey spawnKey;
		private bool isInitialized;

		/// <summary>
		/// Setting it from code makes the spawner a runtime (dynamic) one.
		/// </summary>
		public FoodstuffSpawnPoint SpawnPoint
		{
			get { return this.spawnPoint; }
			set
			{
				this.spawnPoint = value;
				this.isDynamicSpawn = true;
			}
		}

		/// <summary>
		/// Extra manure days the foodstuffs of a dynamic spawner are made with.
		/// </summary>
		public int ExtendedDays
		{
			get { return this.extendedDays; }
			set
			{
				this.extendedDays = value;
				if (this.condition != null)
				{
					this.condition.ExtendedDays = value;
				}
			}
		}

		public bool IsDynamicSpawn
		{
			get { return this.isDynamicSpawn; }
		}

		private void Start()
		{
			this.StartCoroutine(this.Initialize());
		}

		private IEnumerator Initialize()
		{
			while (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading)
			{
				yield return null;
			}

			var repository = SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.Instance;
			if (this.isDynamicSpawn)
			{
				this.spawnKey = new FoodstuffSpawnKey(this.spawnPoint, this.GetInstanceID().ToString());
				this.condition = repository.Find(this.spawnKey);
				this.condition.OwnerName = this.name;
				this.condition.ExtendedDays = this.extendedDays;
				this.condition.SpawnFoodstuffs(1, 1);
			}
			else
			{
				this.spawnKey = new FoodstuffSpawnKey(this.spawnPoint, string.Empty);
				this.condition = repository.Find(this.spawnKey);
			}
			this.isInitialized = true;
		}

		private void OnDestroy()
		{
			if (this.isDynamicSpawn && this.condition != null && !FoodstuffSpawnConditionRepository.IsNullInstance)
			{
				FoodstuffSpawnConditionRepository.Instance.Remove(this.spawnKey);
			}
		}

		public bool IsInitialized()
		{
			return this.isInitialized;
		}

		public bool IsEmptyFoodstuffs()
		{
			return this.condition.IsEmptyFoodstuffs();
		}

		/// <summary>
		/// Takes the next foodstuff into the player's inventory.
		/// </summary>
		public ItemDataFoodstuff AddItemData()
		{
			ProducedFoodstuff foodstuff = this.condition.NextFoodstuff();
			if (foodstuff == null)
			{
				return null;
			}
			var itemData = new ItemDataFoodstuff(foodstuff, 1);
			SingletonMonoBehaviour<ItemInventory>.Instance.AddFoodstuff(itemData, true);
			// Each foodstuff taken here counts toward making it grow on the farm or in the fish cages.
			FoodstuffCondition pickedUp = SingletonMonoBehaviour<FoodstuffConditionRepository>.Instance.Find(foodstuff);
			if (pickedUp != null)
			{
				pickedUp.AddPickUpCount(1);
			}
			return itemData;
		}

		/// <summary>
		/// Manure can be used here: the spawner is a lasting one that spawns, more can be added, and the player has some.
		/// </summary>
		public bool AvailableDragonManure()
		{
			if (this.isDynamicSpawn || this.condition == null || this.condition.IsNeverSpawn)
			{
				return false;
			}
			if (this.condition.IsMaxDragonManureCount())
			{
				return false;
			}
			var manure = SingletonMonoBehaviour<ItemInventory>.Instance.DragonManure;
			return manure != null && manure.Count > 0;
		}

		public void UseDragonManure()
		{
			SingletonMonoBehaviour<ItemInventory>.Instance.RemoveDragonManure(new ItemDataDragonManure(1));
			this.condition.UseDragonManure();
		}

		/// <summary>
		/// Manure used since the last spawn.
		/// </summary>
		public int DragonManureCount()
		{
			return this.condition.DragonManureCount;
		}

		/// <summary>
		/// Manure the foodstuffs on display were made with.
		/// </summary>
		public int DragonManureCountForDisplay()
		{
			return this.condition.DragonManureCountForDisplay;
		}
	}
}
