/*
 * Shows the model for a plant's current growth stage. Once GameStartPrefabInstantiator has
 * finished loading, it asks PlantGrowthMonitor each frame for a stage over the models array. It
 * swaps the spawned child only when the stage changes.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class PlantGrowthModel : MonoBehaviour
    {
        private const int INIT_STAGE = -1;

        [SerializeField]
        private PlantGrowthMonitor monitor;
        [SerializeField]
        private Transform modelParent;
        [SerializeField]
        private GameObject[] models;

        private GameObject currentModel;
        /// <summary>
        /// Starts at -1 so that the first update after loading differs from every real stage and
        /// spawns a model.
        /// </summary>
        private int currentStage = INIT_STAGE;

        private void Start()
        {
        }

        private void Update()
        {
            if (SingletonMonoBehaviour<GameStartPrefabInstantiator>.Instance.IsLoading)
            {
                return;
            }

            UpdateModel();
        }

        private void UpdateModel()
        {
            int nextStage = monitor.GetCurrentStage(models.Length);

            if (currentStage == nextStage)
            {
                return;
            }

            currentStage = nextStage;

            if (currentModel != null)
            {
                Destroy(currentModel);
                currentModel = null;
            }

            // A null entry is allowed; the previous model is already destroyed, so that stage
            // shows nothing.
            GameObject prefab = models[currentStage];

            if (prefab == null)
            {
                return;
            }

            // With worldPositionStays false, the prefab keeps its own local transform under
            // modelParent.
            currentModel = Instantiate(prefab, modelParent, worldPositionStays: false) as GameObject;
        }
    }
}
