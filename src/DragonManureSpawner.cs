/*
 * Waits until game-start loading ends, then fetches the shared spawn condition whose Count tracks
 * how many of this item remain. Call IsInitialized before the other methods, since they read
 * spawnCondition, which is null until then. AddItemData lowers that shared Count, builds the item
 * and adds it to the inventory.
 */
using System.Collections;
using UnityEngine;

namespace BRIMELIN
{
    public class DragonManureSpawner : MonoBehaviour
    {
        [SerializeField]
        private LocalizedTextReference textReference = default;
        /// <summary>
        /// Passed to each created item; this is separate from the shared remaining Count.
        /// </summary>
        [SerializeField]
        private int count = 1;

        private bool isInitialized = false;
        private DragonManureSpawnCondition spawnCondition = null;

        private void Start()
        {
            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            // Checked again once per frame, so the repository is only read after loading has
            // finished.
            while (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading)
            {
                yield return null;
            }

            spawnCondition = SingletonMonoBehaviour<ItemConditionRepository>.Instance.GetDragonManureSpawnCondition();

            isInitialized = true;
        }
        
        public bool IsInitialized()
        {
            return isInitialized;
        }

        public bool IsEmptyDragonManure()
        {
            return spawnCondition.Count == 0;
        }

        public ItemDataDragonManure AddItemData()
        {
            spawnCondition.Count--;

            ItemDataDragonManure instance = new ItemDataDragonManure(count);
            instance.TextReference = textReference;
            SingletonMonoBehaviour<ItemInventory>.Instance.AddDragonManure(instance);

            return instance;
        }
    }
}
