/*
 * Runs the sleep sequence as a coroutine. It fades out, then measures how many hours past cafe
 * opening the player went to bed and picks an evaluation rate from that. It moves the game clock
 * to the wake-up time, runs the daily cafe evaluation and saves. It then plays a morning sound,
 * and either starts a story scene from QuestExecuter or fades back in. isRunning blocks
 * overlapping runs, and gameTimeStop, read through the static GameTimeStop, marks the stretch in
 * which game time should stand still. Tick values are TimeSpan ticks: 864000000000 per day,
 * 36000000000 per hour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace BRIMELIN
{
    public class PlayerSleeper : SingletonMonoBehaviour<PlayerSleeper>
    {
        [SerializeField]
        private TimeSlot playerSleepTime;

        [SerializeField]
        private TimeSlot cafeBusinessHours;

        [SerializeField]
        private string playerStartPointName;

        [SerializeField]
        private GameTime minSleepTime;

        /// <summary>
        /// FindEvaluationRate takes the first entry whose workHour exceeds the hours worked, so the
        /// entries must be sorted by ascending workHour.
        /// </summary>
        [SerializeField]
        private List<WorkTimeAddEvaluationRate> workTimeEvaluationRates = new List<WorkTimeAddEvaluationRate>();

        private bool isRunning;
        private bool gameTimeStop;

        public bool Running
        {
            get { return isRunning; }
        }

        /// <summary>
        /// Returns false when no instance exists, so it can be read before the singleton is
        /// created.
        /// </summary>
        public static bool GameTimeStop
        {
            get
            {
                if (IsNullInstance) return false;
                return Instance.gameTimeStop;
            }
        }

        public void SleepStart()
        {
            StartCoroutine(Sleep());
        }

        /// <summary>
        /// A call made while a run is active ends at once.
        /// </summary>
        public IEnumerator Sleep()
        {
            if (isRunning) yield break;

            isRunning = true;
            gameTimeStop = true;

            // Copies the clock at bed time before it is moved further down.
            var sleepInTime = new GameTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime.Ticks);

            SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeOut(onAction: null);

            while (!SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished)
            {
                yield return null;
            }

            // Adding one day keeps the difference non-negative when bed time falls earlier in the
            // day than opening time.
            var ticks = sleepInTime.Ticks + 864000000000L - cafeBusinessHours.startTime.Ticks;

            // 営業時間何時間分寝るか
            long workHour = (ticks % 864000000000L) / 36000000000L;

            // With opening at 10:00, bed at 22:30 gives 12 hours and bed at 02:00 gives 16; the
            // modulo drops the added day, and the division truncates to whole hours.
            float workTimeRate = FindEvaluationRate((int)workHour);

            var nextGameTime = GetWakeupTime(SingletonMonoBehaviour<GameTimer>.Instance.GameTime);

            // Only the hour and minute parts are passed, so any whole days in the wake-up span are
            // dropped.
            GameTimeResetter.Reset(nextGameTime.Hours, nextGameTime.Minutes);

            // Waiting for the evaluation before StartSave means the save runs only after the
            // evaluation has finished.
            SingletonMonoBehaviour<CafeDailyEvaluationUpdater>.Instance.StartEvatuteCafeRepuration(workTimeRate, true);

            while (SingletonMonoBehaviour<CafeDailyEvaluationUpdater>.Instance.Running)
            {
                yield return null;
            }

            SingletonMonoBehaviour<GameSaveThread>.Instance.StartSave();

            while (SingletonMonoBehaviour<GameSaveThread>.Instance.InProcess)
            {
                yield return null;
            }

            SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(SEPlayer.Channel.kStandard, "EventMorning");
            yield return new WaitForSeconds(2f);

            // Time resumes before the story scene or the fade-in starts.
            gameTimeStop = false;

            var storyConversationScene = SingletonMonoBehaviour<QuestExecuter>.Instance.OnPlayerSleep();
            // When QuestExecuter returns a scene, this coroutine changes to it and does not fade
            // in itself.
            if (storyConversationScene)
            {
                SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(storyConversationScene);
            }
            else
            {
                SingletonMonoBehaviour<TransitionFadeScreen>.Instance.StartFadeIn(onAction: null);

                while (!SingletonMonoBehaviour<TransitionFadeScreen>.Instance.finished)
                {
                    yield return null;
                }
            }

            isRunning = false;
        }

        /// <summary>
        /// With entries (4, 0.5) and (8, 0.8), 3 hours gives 0.5 and 6 gives 0.8; 8 or more matches
        /// no entry and falls back to 1.
        /// </summary>
        private float FindEvaluationRate(int workHour)
        {
            foreach (var rateData in workTimeEvaluationRates)
            {
                if (workHour < rateData.workHour)
                {
                    return rateData.rate;
                }
            }

            return 1f;
        }

        /// <summary>
        /// Aims for the end of the sleep slot in the same 24-hour cycle: an end of 07:00 with bed
        /// at 23:00 gives -16 h, which wraps to 8 h. If that is shorter than minSleepTime, wake-up
        /// becomes bed time plus the minimum, so bed at 06:00 with a 3 h minimum gives 09:00.
        /// </summary>
        private System.TimeSpan GetWakeupTime(System.TimeSpan sleepInTime)
        {
            long playerStartTicks = playerSleepTime.endTime.Ticks % 864000000000L;
            long sleepInTicks = sleepInTime.Ticks % 864000000000L;

            long sleepTicks = playerStartTicks - sleepInTicks;
            if (sleepTicks < 0L)
            {
                sleepTicks += 864000000000L;
            }

            if (sleepTicks < minSleepTime.Ticks)
            {
                playerStartTicks = sleepInTicks + minSleepTime.Ticks;
            }

            var gameTime = new System.TimeSpan(playerStartTicks);

            return gameTime;
        }

        /// <summary>
        /// True when the time of day lies from the slot end up to the end plus minSleepTime, both
        /// inclusive: with a 07:00 end and a 3 h minimum, 08:00 is in range and 06:59 is not. The
        /// range does not wrap past midnight.
        /// </summary>
        public bool InRangePlayerWakeupTime(System.TimeSpan gameTime)
        {
            long gameTimeTicks = gameTime.Ticks% 864000000000L;
            long playerStartTicks = playerSleepTime.endTime.Ticks % 864000000000L;

            if (gameTimeTicks < playerStartTicks ||
                playerStartTicks + minSleepTime.Ticks < gameTimeTicks)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Serializable so that the rate list can be edited in the inspector.
        /// </summary>
        [System.Serializable]
        private class WorkTimeAddEvaluationRate
        {
            public int workHour;
            public float rate;
        }
    }
}
