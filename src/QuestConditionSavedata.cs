/*
 * Saved quest state: the quest reference, trigger and story conversation finish times as long
 * values, and an integer progress.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class QuestConditionSavedata : Savedata
    {
        public SavedataObjectReference quest;
        public long triggeredTime;
        public long storyConvesationFinishedTime;
        public int progress;
    }
}
