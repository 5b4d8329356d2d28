/*
 * Holds a cooked item as a pair of references, a base ingredient and an optional modifier, and
 * derives a rank and a display name from them. Equality and hashing use both references, so two
 * instances with the same pair match. Saving writes both references into a
 * ProducedFoodstuffSavedata, and loading reads them back in the same order.
 */
using System;

namespace BRIMELIN
{
    [System.Serializable]
    public class ProducedFoodstuff : ICloneable, ISavedataSerializer
    {
        [ImportableObjectReference]
        [UnityEngine.SerializeField]
        Foodstuff foodsutff = null;

        [ImportableObjectReference]
        [UnityEngine.SerializeField]
        FoodstuffAddedValue addedValue = null;

        public ProducedFoodstuff() { }

        public ProducedFoodstuff(Foodstuff foodstuff, FoodstuffAddedValue addedValue)
        {
            this.foodsutff = foodstuff;
            this.addedValue = addedValue;
        }
        public Foodstuff Foodstuff
        {
            get { return foodsutff; }
        }
        public FoodstuffAddedValue AddedValue
        {
            get { return addedValue; }
        }
        /// <summary>
        /// A missing part counts as zero: rank 3 with a modifier of 2 gives 5, and rank 3 with no
        /// modifier gives 3.
        /// </summary>
        public int Rank
        {
            get
            {
                int result = 0;
                if (this.Foodstuff != null)
                {
                    result = this.Foodstuff.rank;
                }

                if (AddedValue != null)
                {
                    result += AddedValue.addedValue;
                }
                return result;
            }
        }

        /// <summary>
        /// The modifier's name is the format string and the ingredient's name fills its {0}, so
        /// "Fine {0}" and "Bread" give "Fine Bread". Both parts must be set.
        /// </summary>
        public string GetLocalizedName()
        {
            string name = AddedValue.GetLocalizedName();
            string localizedFormat = string.Format(name, this.Foodstuff.GetLocalizedName());
            return localizedFormat;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false; // Not Equal.
            }

            // Because the exact runtime types must match, a subclass instance never equals a base
            // instance.
            if (this.GetType() != obj.GetType())
            {
                return false; // Not Equal.
            }

            ProducedFoodstuff other = (ProducedFoodstuff)obj;
            if (this.Foodstuff != other.Foodstuff)
            {
                return false; // Not Equal.
            }

            if (this.AddedValue != other.AddedValue)
            {
                return false; // Not Equal.
            }

            return true; // Equal.
        }
        public override int GetHashCode()
        {
            // Casting to object tests for a null reference directly. XOR of the two hashes keeps
            // equal pairs hashing alike, as Equals needs.
            int foodstuffHash = (object)this.Foodstuff == null ? 0 : this.Foodstuff.GetHashCode();
            int addedValueHash = (object)this.AddedValue == null ? 0 : this.AddedValue.GetHashCode();
            return foodstuffHash ^ addedValueHash;
        }

        public object Clone()
        {
            // MemberwiseClone copies only the two references, so the clone shares the same
            // ingredient and modifier objects.
            ProducedFoodstuff clone = (ProducedFoodstuff)this.MemberwiseClone();
            return clone;
        }

        public static bool operator ==(ProducedFoodstuff a, ProducedFoodstuff b)
        {
            // This handles two nulls or the same instance. The object casts below keep this
            // operator from calling itself.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(ProducedFoodstuff a, ProducedFoodstuff b)
        {
            return !(a == b);
        }

        public Savedata OnSave()
        {
            ProducedFoodstuffSavedata savedata = new ProducedFoodstuffSavedata();
            Savedata.SaveReference(out savedata.foodsutff, foodsutff);
            Savedata.SaveReference(out savedata.addedValue, addedValue);
            return savedata;
        }

        public void OnLoad(Savedata ld)
        {
            // Expects the object OnSave built, whose type GetSavedataType reports.
            ProducedFoodstuffSavedata savedata = ld as ProducedFoodstuffSavedata;
            Savedata.LoadReference(out foodsutff, savedata.foodsutff);
            Savedata.LoadReference(out addedValue, savedata.addedValue);
        }

        public System.Type GetSavedataType()
        {
            return typeof(ProducedFoodstuffSavedata);
        }
    }
}
