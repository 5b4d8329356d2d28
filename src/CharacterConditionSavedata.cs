/*
 * Per-character saved state: a character reference, satisfaction, arrival, meal and foodstuff
 * present times as long values, ordered recipe references and an arrangement name.
 */
using System;
using System.Collections.Generic;

namespace BRIMELIN
{
    [Serializable]
    public class CharacterConditionSavedata : Savedata
    {
        public SavedataObjectReference character;
        public float satisfaction;
        public long cafeArrivalTime;
        public long lastAteTime;
        public List<SavedataObjectReference> orderedRecipes;
        public string arrangementName;
        public long lastFoodstuffPresentTime;
    }
}
