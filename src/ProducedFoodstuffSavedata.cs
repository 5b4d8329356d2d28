/*
 * Saved produced foodstuff: a foodstuff reference plus an added value reference.
 */
namespace BRIMELIN
{
    [System.Serializable]
    public class ProducedFoodstuffSavedata : Savedata
    {
        public SavedataObjectReference foodsutff;
        public SavedataObjectReference addedValue;
    }
}
