/*
 * Item data for a counted dragon manure item. It saves only its count and resolves its display
 * name through a localized text reference.
 */
namespace BRIMELIN
{
    using System;
    using UnityEngine;

    public class ItemDataDragonManure : ItemData, ISavedataSerializer
    {
        public ItemDataDragonManure() { }
        /// <summary>
        /// Used only when an argument is passed. new ItemDataDragonManure() binds to the
        /// parameterless constructor and leaves Count at 0.
        /// </summary>
        public ItemDataDragonManure(int count = 1)
        {
            Count = count;
        }

        public LocalizedTextReference TextReference
        {
            get;
            set;
        }
        public string GetLocalizedName()
        {
            return LocalizedTextRepository.Find(TextReference);
        }

        /// <summary>
        /// TextReference is not written here, so after OnLoad it keeps whatever value the object
        /// already had.
        /// </summary>
        public Savedata OnSave()
        {
            var ld = new ItemDataDragonManureSavedata();
            ld.count = Count;
            return ld;
        }

        public void OnLoad(Savedata ld)
        {
            // ld must be the ItemDataDragonManureSavedata produced by OnSave. For any other type
            // the cast gives null and reading count throws.
            ItemDataDragonManureSavedata dishData = ld as ItemDataDragonManureSavedata;
            Count = dishData.count;
        }
        public Type GetSavedataType()
        {
            return typeof(ItemDataDragonManureSavedata);
        }
    }
}
