/*
 * Turns a plant's produce progress into a stage index. It finds the PlantCondition for its
 * PlantType on first use and keeps it. Total time is split into count minus one equal spans.
 */
using UnityEngine;

namespace BRIMELIN
{
    public class PlantGrowthMonitor : MonoBehaviour
    {
        [SerializeField]
        private PlantType type;

        private PlantCondition condition;

        public int GetCurrentStage(int growthStageCount)
        {
            if (condition == null)
            {
                GetCondition();
            }

            float elapsedMinutes = condition.ProduceElapsedMinutes();
            float totalMinutes = condition.ProduceTotalMinutes();
            // With 4 stages and 90 total minutes each span is 30: 45 elapsed gives stage 1, and
            // 120 gives 4, which is clamped to 3.
            float minutesPerStage = totalMinutes / (growthStageCount - 1);

            int currentStage = Mathf.FloorToInt(elapsedMinutes / minutesPerStage);

            return Mathf.Min(currentStage, growthStageCount - 1);
        }

        private void GetCondition()
        {
            condition = SingletonMonoBehaviour<FoodstuffSpawnConditionRepository>.Instance.Find(type);
        }
    }
}
