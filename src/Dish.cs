/*
 * Describes one cooked dish: its recipe, up to four used foodstuffs, a hidden flavor, and the
 * evaluation results. These results are rank, added value, bonus points, main and sub taste, taste
 * combination, mouthfeel and foodstuff bonus. Fields are read-only from outside and are filled
 * only by OnProduced or OnLoad. Equality and hashing look only at recipe, added value, taste
 * combination and foodstuff bonus, so two dishes with different rank or ingredients can compare
 * equal. Clone, OnSave and OnLoad copy or convert the same fields; assets are stored as references
 * in DishSavedata.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace BRIMELIN
{
	[System.Serializable]
	public class Dish :  System.ICloneable, ISavedataSerializer
	{

		[ImportableObjectReference]
		[SerializeField]
		Recipe recipe;

		[FormerlySerializedAs("usedFoodsutffs")]
		[SerializeField]
		ProducedFoodstuff[] usedFoodstuffs = new ProducedFoodstuff[4];

		// 音楽アクションの成功確率
		[SerializeField]
		float musicActionSuccessRate;

		[FormerlySerializedAs("hiddenFlavor")]
		[SerializeField]
		ProducedFoodstuff usedHiddenFlavor;

		//味覚パラメータ
		[SerializeField]
		int rank;                                 //ランク
		[ImportableObjectReference]
		[SerializeField]
		DishAddedValue dishAddedValue;        //付加価値
		[SerializeField]
		int musicActionBonusPoint;            //ボーナスポイント
		[ImportableObjectReference]
		[SerializeField]
		Taste mainTaste;                 //主味
		[ImportableObjectReference]
		[SerializeField]
		Taste subTaste;                  //副味
		[ImportableObjectReference]
		[SerializeField]
		TasteCombination tasteCombination;      //味回路
		[ImportableObjectReference]
		[SerializeField]
		Mouthfeel mouthfeel;             //麻痺
		[SerializeField]
		int foodStuffBonus;

		public Recipe Recipe
		{
			get
			{
				return recipe;
			}
		}
		public ProducedFoodstuff[] UsedFoodstuffs
		{
			get
			{
				return usedFoodstuffs;
			}
		}
		public float MusicActionSuccessRate
		{
			get
			{
				return musicActionSuccessRate;
			}
		}
		public ProducedFoodstuff UsedHiddenFlavor
		{
			get
			{
				return usedHiddenFlavor;
			}
		}
		public int Rank
		{
			get
			{
				return rank;
			}
		}
		public DishAddedValue AddedValue
		{
			get
			{
				return dishAddedValue;
			}
		}
		public int MusicActionBonusPoint
		{
			get
			{
				return musicActionBonusPoint;
			}
		}
		public Taste MainTaste
		{
			get
			{
				return mainTaste;
			}
		}
		public Taste SubTaste
		{
			get
			{
				return subTaste;
			}
		}
		public TasteCombination TasteCombination
		{
			get
			{
				return tasteCombination;
			}
		}
		public Mouthfeel Mouthfeel
		{
			get
			{
				return mouthfeel;
			}
		}
		public int FoodStuffBonus
		{
			get
			{
				return foodStuffBonus;
			}
		}
		/// <summary>
		/// 料理として有効か
		/// </summary>
		/// <returns>有効ならtrue</returns>
		public bool IsVaild()
		{
			// Only the recipe is checked, so a freshly constructed dish is invalid until
			// OnProduced or OnLoad sets one.
			return recipe != null;
		}
		/// <summary>
		/// 後処理
		/// </summary>
		public void OnProduced(DishProducer.ProduceParam produceParam, int rank, int musicActionBonusPoint, DishAddedValue value, Taste mainTaste, Taste subTaset, TasteCombination tasteCombination, Mouthfeel mouthfeel, int foodStuffBonus)
		{
			this.recipe = produceParam.recipe;
			this.usedHiddenFlavor = produceParam.usedHiddenFlavor;
			// The array is cloned so later changes to the producer's array do not alter this dish;
			// Array.Clone is shallow, so the elements themselves are shared.
			this.usedFoodstuffs = (ProducedFoodstuff[])produceParam.usedFoodstuffs.Clone();
			this.musicActionSuccessRate = produceParam.musicActionSuccessRate;

			this.musicActionBonusPoint = musicActionBonusPoint;
			this.dishAddedValue = value;

			//パラメータ設定
			this.rank = rank;
			this.mainTaste = mainTaste;
			this.subTaste = subTaset;
			this.tasteCombination = tasteCombination;
			this.mouthfeel = mouthfeel;
			this.foodStuffBonus = foodStuffBonus;
		}

		public string GetLocalizedName()
		{
			// The added value's localized name serves as the format string: {0} is the combination
			// name, {1} the recipe name and {2} the bonus. A bonus of 3 gives "+3", while 0 or
			// less gives an empty string. Added value, combination and recipe must all be set.
			string valueName = AddedValue.GetLocalizedName();
			string comb = this.TasteCombination.GetLocalizedName();
			string recipeName= this.Recipe.GetLocalizedName();
			string bonus = FoodStuffBonus>0 ? "+"+foodStuffBonus.ToString() : string.Empty;
			string retName = string.Format(valueName, comb, recipeName, bonus);
			return retName;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			// An exact type match is required, so an instance of a derived type never equals a
			// plain Dish.
			if (this.GetType() != obj.GetType()) return false;
			Dish other = (Dish)obj;
			// 主味/副味はレシピと味回路から導けるので考慮しない

			return Recipe == other.Recipe
				&& AddedValue == other.AddedValue
				&& TasteCombination == other.TasteCombination
				&& FoodStuffBonus == other.FoodStuffBonus;
		}
		public override int GetHashCode()
		{
			// XOR of the same four fields used by Equals keeps equal dishes hashing alike. Recipe,
			// added value and combination must be non-null, or this throws.
			return Recipe.GetHashCode()
				^ AddedValue.GetHashCode()
				^ TasteCombination.GetHashCode()
				^ FoodStuffBonus.GetHashCode();
		}
		public static bool operator ==(Dish a, Dish b)
		{
			// The reference check first makes two nulls equal. The casts to object then test for
			// null without re-entering this operator.
			if (object.ReferenceEquals(a, b)) return true;
			if (((object)a == null || (object)b == null)) return false;
			return a.Equals(b);
		}
		public static bool operator !=(Dish a, Dish b)
		{
			return !(a == b);
		}

		public object Clone()
		{
			// MemberwiseClone keeps the same asset references. The foodstuff array gets its own
			// copy and the hidden flavor gets its own clone, so replacing them on the copy leaves
			// the original intact.
			var ret = (Dish)MemberwiseClone();
			if(usedFoodstuffs != null)
			{
				ret.usedFoodstuffs = (ProducedFoodstuff[])usedFoodstuffs.Clone();
			}
			if(usedHiddenFlavor != null)
			{
				ret.usedHiddenFlavor = (ProducedFoodstuff)usedHiddenFlavor.Clone();
			}
		    return ret;

		}

		// debug
		public void DebugOverwriteTaste(Taste main, Taste sub)
		{
			this.mainTaste = main;
			this.subTaste = sub;
			// The combination is recomputed from the new tastes and the current recipe so it stays
			// consistent with them. Since the combination takes part in Equals, overwriting the
			// tastes can change which dishes compare equal.
			this.tasteCombination = SingletonMonoBehaviour<DishEvaluator>.Instance.GetTasteCombination(mainTaste, subTaste,recipe);
		}

		public Savedata OnSave()
		{
			var ret = new DishSavedata();
			// Assets are saved as references, not by content; OnLoad resolves them back in the
			// same field order.
			Savedata.SaveReference(out ret.recipe, recipe);
			Savedata.SaveArray<ProducedFoodstuffSavedata, ProducedFoodstuff>(out ret.usedFoodstuffs, usedFoodstuffs);
			Savedata.Save<ProducedFoodstuffSavedata, ProducedFoodstuff>(out ret.usedHiddenFlavor, usedHiddenFlavor);
			ret.musicActionSuccessRate = musicActionSuccessRate;
			ret.rank = rank;
			Savedata.SaveReference(out ret.dishAddedValue, dishAddedValue);
			ret.musicActionBonusPoint = musicActionBonusPoint;
			Savedata.SaveReference(out ret.mainTaste, mainTaste);
			Savedata.SaveReference(out ret.subTaste, subTaste);
			Savedata.SaveReference(out ret.tasteCombination, tasteCombination);
			Savedata.SaveReference(out ret.mouthfeel, mouthfeel);
			ret.foodStuffBonus = foodStuffBonus;
			return ret;
		}

		public void OnLoad(Savedata ld)
		{
			var ret = ld as DishSavedata;
			Savedata.LoadReference(out recipe, ret.recipe);
			// The loaded array is sized to 4 to match the default slot count.
			Savedata.LoadArray<ProducedFoodstuff, ProducedFoodstuffSavedata>(out usedFoodstuffs, ret.usedFoodstuffs, 4);
			Savedata.Load<ProducedFoodstuffSavedata, ProducedFoodstuff>(out usedHiddenFlavor, ret.usedHiddenFlavor);
			musicActionSuccessRate = ret.musicActionSuccessRate;
			rank = ret.rank;
			Savedata.LoadReference(out dishAddedValue, ret.dishAddedValue);
			musicActionBonusPoint = ret.musicActionBonusPoint;
			Savedata.LoadReference(out mainTaste, ret.mainTaste);
			Savedata.LoadReference(out subTaste, ret.subTaste);
			Savedata.LoadReference(out tasteCombination, ret.tasteCombination);
			Savedata.LoadReference(out mouthfeel, ret.mouthfeel);
			foodStuffBonus = ret.foodStuffBonus;
		}

		public System.Type GetSavedataType()
		{
			return typeof(DishSavedata);
		}
	}
}
