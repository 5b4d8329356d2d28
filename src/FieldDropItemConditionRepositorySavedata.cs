/*
 * Serializable list of per-spawn-point field drop item records, nested in the whole-game savedata.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
    [System.Serializable]
    public class FieldDropItemConditionRepositorySavedata : Savedata
    {
        public List<FieldDropItemConditionSavedata> fieldDropItemConditions;
    }
}
