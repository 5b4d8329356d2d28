/*
 * Serializable list of per-character condition records, nested in the whole-game savedata.
 */
using System;
using System.Collections.Generic;

namespace BRIMELIN
{
    [Serializable]
    public class CharacterConditionRepositorySavedata : Savedata
    {
        public List<CharacterConditionSavedata> characterConditions;
    }
}
