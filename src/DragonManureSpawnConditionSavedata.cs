/*
 * Saved count for the dragon manure spawn condition, held by ItemConditionRepositorySavedata.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class DragonManureSpawnConditionSavedata : Savedata
    {
        public int count;
    }
}
