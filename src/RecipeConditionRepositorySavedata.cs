/*
 * Serializable list of per-recipe condition records, nested in the whole-game savedata.
 */
using System.Collections.Generic;

namespace BRIMELIN
{
    [System.Serializable]
    public class RecipeConditionRepositorySavedata : Savedata
    {
        public List<RecipeConditionSavedata> recipeConditions;
    }
}
