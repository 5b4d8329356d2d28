/*
 * Saved description of one cooked dish: its recipe, used foodstuffs and hidden flavor, music
 * action results, rank, added value and taste and mouthfeel references. Menus, orders, recipe
 * conditions and dish inventory entries all reuse this record.
 */
using System;

namespace BRIMELIN
{
    [Serializable]
    public class DishSavedata : Savedata
    {
        public SavedataObjectReference recipe;
        public ProducedFoodstuffSavedata[] usedFoodstuffs;
        public ProducedFoodstuffSavedata usedHiddenFlavor;
        public float musicActionSuccessRate;
        public int rank;
        public SavedataObjectReference dishAddedValue;
        public int musicActionBonusPoint;
        public SavedataObjectReference mainTaste;
        public SavedataObjectReference subTaste;
        public SavedataObjectReference tasteCombination;
        public SavedataObjectReference mouthfeel;
        public int foodStuffBonus;
    }
}
