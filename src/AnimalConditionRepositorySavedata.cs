/*
 * Serializable list of per-animal condition records, nested in the whole-game savedata.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
    [System.Serializable]
    public class AnimalConditionRepositorySavedata : Savedata
    {
        public List<AnimalConditionSavedata> animalConditions;
    }
}
