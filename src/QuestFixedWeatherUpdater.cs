/*
 * Keeps the weather fixed while main quest progress is below prologueOverProgress, writing
 * Weather.IsFixedWeather only when the progress value changes.
 */
namespace BRIMELIN
{
    public class QuestFixedWeatherUpdater : SingletonMonoBehaviour<QuestFixedWeatherUpdater>
    {
        public int prologueOverProgress = 11000;

        /// <summary>
        /// The -1 start makes the first Update always write the flag.
        /// </summary>
        int checkProgress = -1;

        void Update()
        {
            int progress = SingletonMonoBehaviour<QuestConditionRepository>.instance.MainQuestCurrentTaskProgress;
            if (checkProgress != progress)
            {
                checkProgress = progress;
                SingletonMonoBehaviour<Weather>.Instance.IsFixedWeather = checkProgress < prologueOverProgress;
            }
        }
    }
}
