/*
 * Waits until game-start loading ends, then fetches the shared condition for its plant type. After
 * that it can add each produced foodstuff to the inventory, passing false with each one, then hand
 * the whole list to the inventory, and later clear both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRIMELIN {
	public class PlantSpawner : MonoBehaviour {
		[SerializeField] private PlantType plantType;
		
		private bool isInitialized;
		private PlantCondition plantCondition;
		
		public PlantCondition Condition => plantCondition;

		private void Start() {
			StartCoroutine(Initialize());
		}

		/// <summary>
		/// Polls once per frame until loading ends, and only then queries the repository, so
		/// plantCondition stays null until isInitialized is set.
		/// </summary>
		private IEnumerator Initialize() {
			while(SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading) {
				yield return null;
			}
			
			plantCondition = SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.Instance.Find(plantType);
			
			isInitialized = true;
		}
		
		public bool IsInitialized() {
			return isInitialized;
		}

		/// <summary>
		/// Callers need IsInitialized to be true first, because plantCondition is null before the
		/// lookup.
		/// </summary>
		public bool IsEmptyFoodstuffs() {
			return plantCondition.ProducedFoodstuffs.Count == 0;
		}
		
		public void AddItemDataList() {
			var list = plantCondition.ProducedFoodstuffs;

			for (var i = 0; i < list.Count; i++) {
				SingletonMonoBehaviour<ItemInventory>.Instance.AddFoodstuff(list[i], false);
			}

			SingletonMonoBehaviour<ItemInventory>.Instance.TemporaryFoodstuffList = list;
		}
		
		public void ResetFoodstuffs() {
			SingletonMonoBehaviour<ItemInventory>.Instance.TemporaryFoodstuffList.Clear();
			plantCondition.ResetProducedFoodstuffs();
		}
	}
}
