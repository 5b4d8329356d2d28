/*
 * Serializable list of per-quest condition records, nested in the whole-game savedata.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
    [System.Serializable]
    public class QuestConditionRepositorySavedata : Savedata
    {
        public List<QuestConditionSavedata> questConditions;
    }
}
