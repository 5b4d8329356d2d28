/*
 * Keeps one field obstacle's state: its spawn point asset, whether it has been removed, and
 * whether it is spawned. OnSave and OnLoad carry only the reference and the removed flag.
 * isSpawned is runtime state that OnLoad leaves as it was.
 */
using UnityEngine;
using System;

namespace BRIMELIN
{
    [Serializable]
    public class FieldObstacleCondition : ISavedataSerializer
    {
        //-------------------------------------------------
        // Inspector Settings.
        //-------------------------------------------------
        [SerializeField]
        private FieldObstacleSpawnPoint spawnPoint;
        [SerializeField]
        private bool isRemoved;

        //-------------------------------------------------
        // Runtime Variables.
        //-------------------------------------------------
        private bool isSpawned;

        //-------------------------------------------------
        // Methods.
        //-------------------------------------------------
        public FieldObstacleSpawnPoint SpawnPoint { get { return spawnPoint;  } set { spawnPoint = value; } }
        public bool IsRemoved { get { return isRemoved;  } set { isRemoved = value; } }
        /// <summary>
        /// Nothing in this class changes isSpawned; only callers set it, through this property.
        /// </summary>
        public bool IsSpawned { get { return isSpawned; } set { isSpawned = value; } }

        /* Serialization/Deserialization. */
        public Savedata OnSave( )
        {
            var savedata = new FieldObstacleConditionSavedata();
            Savedata.SaveReference(out savedata.spawnPoint, this.spawnPoint);
            savedata.isRemoved = this.isRemoved;
            return savedata;
        }

        public void OnLoad( Savedata ld )
        {
            // ld must be a FieldObstacleConditionSavedata; any other type makes the as-cast null,
            // and the next line throws.
            FieldObstacleConditionSavedata savedata = ld as FieldObstacleConditionSavedata;

            Savedata.LoadReference(out this.spawnPoint, savedata.spawnPoint);

            this.isRemoved = savedata.isRemoved;
        }

        public Type GetSavedataType()
        {
            return typeof(FieldObstacleConditionSavedata);
        }
    }
}
