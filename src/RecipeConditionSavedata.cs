/*
 * Saved recipe state: fragment count, availability, last made dish, chef cook count, and the
 * foodstuffs and hidden flavor used.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class RecipeConditionSavedata : Savedata
    {
        public SavedataObjectReference recipe;
        public int fragments;
        public bool available;
        public DishSavedata lastMadeDish;
        public int chefCookedCount;
        public ProducedFoodstuffSavedata[] usedFoodstuffs;
        public ProducedFoodstuffSavedata usedHiddenFlavor;
    }
}
