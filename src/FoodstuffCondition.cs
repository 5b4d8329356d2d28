/*
 * Tracks, for one produced foodstuff, how many times it has been picked up and whether it has been
 * obtained, and converts that state to and from a FoodstuffConditionSavedata record. Adding
 * pickups also notifies FoodstuffConditionRepository when an instance of it exists.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    /// <summary>
    /// produced foodstuff condition.
    /// </summary>
    [Serializable]
    public class FoodstuffCondition : ISavedataSerializer
    {
        [SerializeField]
        ProducedFoodstuff producedFoodstuff;
        public ProducedFoodstuff ProducedFoodstuff { get { return producedFoodstuff; } }

        [SerializeField]
        int pickUpCount = 0;
        public int PickUpCount { get { return pickUpCount; } }

        [SerializeField]
        bool obtained = false;
        public bool Obtained { get { return obtained; } set { obtained = value; } }

        public FoodstuffCondition( ProducedFoodstuff producedFoodstuff )
        {
            this.producedFoodstuff = producedFoodstuff;
        }

        /// <summary>
        /// Adds to the running total rather than replacing it, then lets the repository re-check
        /// this foodstuff; with no repository instance the count still grows but no check runs.
        /// </summary>
        public void AddPickUpCount( int pickupCount )
        {
            this.pickUpCount += pickupCount;

            if ( !FoodstuffConditionRepository.IsNullInstance ) {
                FoodstuffConditionRepository.Instance.CheckPickUpCount( producedFoodstuff );
            }
        }

        public Savedata OnSave()
        {
            var save = new FoodstuffConditionSavedata();
            Savedata.Save( out save.producedFoodstuff, producedFoodstuff );
            save.pickUpCount = pickUpCount;
            save.obtained = obtained;
            return save;
        }

        public void OnLoad( Savedata ld )
        {
            // OnLoad expects the record type named by GetSavedataType, as built by OnSave; any
            // other Savedata makes the cast yield null.
            var load = ld as FoodstuffConditionSavedata;
            Savedata.Load( out producedFoodstuff, load.producedFoodstuff );
            pickUpCount = load.pickUpCount;
            obtained = load.obtained;
        }

        public Type GetSavedataType()
        {
            return typeof( FoodstuffConditionSavedata );
        }
    }
}
