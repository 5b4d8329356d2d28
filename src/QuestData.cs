/*
 * Holds a quest as a list of tasks and finds the task a progress value falls on, along with the
 * task before it, the task after it and the final task. Each lookup takes the first task, in list
 * order, whose progress is at least the given value, and clamps at the list ends. QuestCondition
 * holds one quest's runtime state and saves the quest as a reference and its times as ticks.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/Quest")]
    public class Quest : ImportableObjectList<QuestTask>
    {
        /// <summary>
        /// With task progress 0, 10, 20: progress 15 gives the 20 task and 10 gives the 10 task.
        /// Progress 25 matches nothing and falls back to the last task, so the list must not be
        /// empty.
        /// </summary>
        public QuestTask GetCurrentTask(int progress)
        {
            for(int index = 0; index < list.Count; index++) {
                var task = list[index];
                if(task.progress < progress) {
                    continue;
                }
                return task;
            }
            return list[list.Count - 1];
        }

        /// <summary>
        /// A match at index 0 returns that task itself; no match returns the first task.
        /// </summary>
        public QuestTask GetPrevTask(int progress)
        {
            for(int index = 0; index < list.Count; index++) {
                var task = list[index];
                if(task.progress < progress) {
                    continue;
                }

                if(index > 0) {
                    return list[index - 1];
                }
                return task;
            }
            return list[0];
        }

        /// <summary>
        /// Stays on the match when it is last; no match returns the last task.
        /// </summary>
        public QuestTask GetNextTask(int progress)
        {
            for(int index = 0; index < list.Count; index++) {
                var task = list[index];
                if(task.progress < progress) {
                    continue;
                }

                if(index + 1 < list.Count) {
                    return list[index + 1];
                }
                return task;
            }
            return list[list.Count - 1];
        }

        public int GetTaskIndex(int progress)
        {
            for(int index = 0; index < list.Count; index++) {
                var task = list[index];
                if(task.progress < progress) {
                    continue;
                }
                return index;
            }
            // -1 means the progress is past every task.
            return -1;
        }

        public bool NeedStoryConversationAfterResetNpc(int progress)
        {
            var index = GetTaskIndex(progress);
            index = index - 1; //現在のイベントが終了しているかどうか
            //プロローグは前をチェックする必要はないので0にしている
            for(; index > 0; index--) {
                var task = list[index];
                if(task.NeedStoryConversationAfterResetNpc()) {
                    return true;
                }

                if(task.triggerType != QuestTask.TriggrType.Auto) {
                    //自動発動じゃない場合は前よりも後に訪れなければならない条件があること以外は終わっていると思っていい
                    break;
                }
            }

            return false;
        }
        public bool IsLastQuest(int progress)
        {
            if(list.Count <= 2) {
                return true;
            }

            // True once progress passes the second-to-last task, as with tasks 0, 10, 20 and
            // progress 11; with two tasks or fewer every progress counts as last.
            return list[list.Count - 2].progress < progress;
        }


        public QuestTask LastQuest
        {
            get { return list[list.Count - 1]; }
        }
    }

    [System.Serializable]
    public class QuestCondition : ISavedataSerializer
    {
        public Quest quest;
        public GameTime triggeredTime;

        public GameTime storyConvesationFinishedTime;

        public int progress;

        #region Savedata
        public Savedata OnSave()
        {
            var data = new QuestConditionSavedata();

            data.quest = Savedata.SaveReference<Quest>(quest);
            data.triggeredTime = triggeredTime.Ticks;
            data.storyConvesationFinishedTime = storyConvesationFinishedTime.Ticks;
            data.progress = progress;
            return data;
        }

        public void OnLoad(Savedata ld)
        {
            // ld must be a QuestConditionSavedata; any other type yields null and the next lines
            // throw.
            var data = ld as QuestConditionSavedata;

            Savedata.LoadReference<Quest>(out quest, data.quest);
            triggeredTime.SetTicks(data.triggeredTime);
            storyConvesationFinishedTime.SetTicks(data.storyConvesationFinishedTime);
            progress = data.progress;
        }

        public System.Type GetSavedataType() { return typeof(QuestConditionSavedata); }
        #endregion
    }
}
