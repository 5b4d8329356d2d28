/*
 * Wraps a produced foodstuff with a stack count for the inventory, passing name, icon and rank
 * lookups through to the foodstuff and deriving an added-value grade from a name suffix. Equality
 * and hashing look only at the held foodstuff, so the count never affects them. OnSave and OnLoad
 * convert to and from ItemDataFoodstuffSavedata through Savedata.Save and Savedata.Load, and
 * GetSavedataType names that data type.
 */
using System;
using UnityEngine;

namespace BRIMELIN
{
    [Serializable]
    public class ItemDataFoodstuff : ItemData, ISavedataSerializer
    {
        [SerializeField] private ProducedFoodstuff producedFoodstuff;

        public ItemDataFoodstuff()
        {
            this.producedFoodstuff = null;
        }

        /// <summary>
        /// The count defaults to 1, so passing only the foodstuff makes a single item.
        /// </summary>
        public ItemDataFoodstuff(ProducedFoodstuff producedFoodstuff, int count = 1)
        {
            this.producedFoodstuff = producedFoodstuff;
            this.Count = count;
        }

        public ProducedFoodstuff ProducedFoodstuff => this.producedFoodstuff;

        public string GetLocalizedName()
        {
            return this.ProducedFoodstuff.GetLocalizedName();
        }

        public int Rank()
        {
            return this.ProducedFoodstuff.Foodstuff.rank;
        }

        /// <summary>
        /// The grade is read from the end of the added value's name: a name ending "02" gives 2,
        /// and any ending other than 01, 02 or 03 gives 0.
        /// </summary>
        public int AddValueRank()
        {
            string name = this.ProducedFoodstuff.AddedValue.name;
            if (name.EndsWith("01"))
            {
                return 1;
            }
            if (name.EndsWith("02"))
            {
                return 2;
            }
            if (name.EndsWith("03"))
            {
                return 3;
            }
            return 0;
        }

        public Sprite GetIcon()
        {
            return this.ProducedFoodstuff.Foodstuff.icon;
        }

        /// <summary>
        /// Count is not compared, so stacks of one foodstuff with different counts are equal; the
        /// exact runtime-type check means a subclass never equals this class.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            var b = (ItemDataFoodstuff)obj;
            return this.ProducedFoodstuff == b.ProducedFoodstuff;
        }

        /// <summary>
        /// Hashes only the foodstuff, the same field Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ProducedFoodstuff.GetHashCode();
        }

        public static bool operator ==(ItemDataFoodstuff a, ItemDataFoodstuff b)
        {
            // Checking references first makes two nulls equal; the null check after it keeps
            // a.Equals from being called on null.
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (a is null || b is null)
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(ItemDataFoodstuff a, ItemDataFoodstuff b)
        {
            return !(a == b);
        }

        public Savedata OnSave()
        {
            var ld = new ItemDataFoodstuffSavedata();

            Savedata.Save<ProducedFoodstuffSavedata, ProducedFoodstuff>(out ld.producedFoodstuff, this.producedFoodstuff);
            ld.count = this.Count;

            return ld;
        }

        public void OnLoad(Savedata ld)
        {
            // The argument must be an ItemDataFoodstuffSavedata, or "as" gives null and reading
            // its fields throws.
            ItemDataFoodstuffSavedata data = ld as ItemDataFoodstuffSavedata;

            Savedata.Load<ProducedFoodstuffSavedata, ProducedFoodstuff>(out this.producedFoodstuff, data.producedFoodstuff);
            this.Count = data.count;
        }

        public Type GetSavedataType()
        {
            return typeof(ItemDataFoodstuffSavedata);
        }
    }
}
