/*
 * Keeps a saved count of dragon manure. Spawn refills the count only when it is empty: it takes
 * the new count from DragonStatus, then resets the dragon's total eaten food rank. OnSave and
 * OnLoad carry just the count.
 */
using UnityEngine;
using System;

namespace BRIMELIN
{
    [Serializable]
    public class DragonManureSpawnCondition : ISavedataSerializer
    {
        //-------------------------------------------------
        // Inspector Settings.
        //-------------------------------------------------
        [SerializeField] private int count;

        //-------------------------------------------------
        // Runtime Variables.
        //-------------------------------------------------
		// なし.

        //-------------------------------------------------
        // Methods.
        //-------------------------------------------------
        public DragonManureSpawnCondition()
        {
        }

		public int Count
		{
            get { return count;  }
            set { count = value; }
		}

        public void Spawn()
        {
            // Any count of zero or less is treated as empty, so a negative value is refilled too.
            if (count > 0)
                return;

            count = DragonStatus.Instance.CalculateDragonManureSpawnCount();

            // The reset comes after the calculation, so the new count is worked out before the
            // total is cleared.
            DragonStatus.Instance.ResetTotalEatFoodRank();
        }

        /* Serialization/Deserialization. */
        public Savedata OnSave()
        {
            var savedata = new DragonManureSpawnConditionSavedata();
            savedata.count = this.count;
            return savedata;
        }

        public void OnLoad(Savedata ld)
        {
            DragonManureSpawnConditionSavedata savedata = ld as DragonManureSpawnConditionSavedata;
            this.count = savedata.count;
        }

        public Type GetSavedataType()
        {
            return typeof(DragonManureSpawnConditionSavedata);
        }
    }
}
