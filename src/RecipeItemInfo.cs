/*
 * The view of one recipe in the recipe menus: its condition (fragments, availability, unlocked
 * slots) and the foodstuffs set in its four slots and its secret (hidden flavour) slot. The foods
 * set here are the recipe's registered foods (RecipeCondition.UsedFoodstuffs and UsedHiddenFlavor),
 * which cooking uses; the Set*Info methods load the set shown by a menu tab into them.
 */
using UnityEngine;

namespace BRIMELIN
{
	public class RecipeItemInfo
	{
		/// <summary>
		/// A food slot of the recipe; Slot1..Slot4 are the indices of Recipe.slots.
		/// </summary>
		public enum FoodReplacement
		{
			Slot1,
			Slot2,
			Slot3,
			Slot4,
			Secret,
		}

		private const int SlotNum = 4;
		private const int PieceNum = 4;

		private RequiredFoodInfo[] requiredFoods;

		public RecipeItemInfo(Recipe recipe)
		{
			this.Recipe = recipe;
			this.RecipeCondition = SingletonMonoBehaviour<RecipeConditionRepository>.Instance.Find(recipe);
			this.Name = recipe.GetLocalizedName();

			this.requiredFoods = new RequiredFoodInfo[SlotNum + 1];
			for (int i = 0; i < this.requiredFoods.Length; i++)
			{
				var info = new RequiredFoodInfo();
				info.Replacement = (FoodReplacement)i;
				if (i < SlotNum)
				{
					info.Slot = recipe.slots[i];
					info.IsUnlocked = this.RecipeCondition.SlotUnlocked(i);
				}
				else
				{
					info.IsUnlocked = this.RecipeCondition.AvailableHiddenFlavor;
				}
				this.requiredFoods[i] = info;
			}
			this.LoadFoods(this.RecipeCondition.UsedFoodstuffs, this.RecipeCondition.UsedHiddenFlavor);
		}

		public Recipe Recipe { get; private set; }

		public RecipeCondition RecipeCondition { get; private set; }

		public string Name { get; set; }

		public int Rank { get { return this.Recipe.rank; } }

		public bool Available { get { return this.RecipeCondition.Available; } }

		public Sprite Icon { get { return this.Recipe.icon; } }

		public Sprite DishIcon { get { return this.Recipe.dishIcon; } }

		/// <summary>
		/// Slot1..Slot4 then Secret.
		/// </summary>
		public RequiredFoodInfo[] RequiredFoods { get { return this.requiredFoods; } }

		/// <summary>
		/// Number of recipe fragments found.
		/// </summary>
		public int RecipePieceNum
		{
			get
			{
				int count = 0;
				for (int i = 0; i < PieceNum; i++)
				{
					if (this.RecipeCondition.FragmentUnlocked(i)) { count++; }
				}
				return count;
			}
		}

		public bool[] RecipePieceUnlocked
		{
			get
			{
				var pieces = new bool[PieceNum];
				for (int i = 0; i < PieceNum; i++)
				{
					pieces[i] = this.RecipeCondition.FragmentUnlocked(i);
				}
				return pieces;
			}
		}

		public bool IsCafeMenuRecipe { get { return this.GetDishFromCafeMenu() != null; } }

		public bool IsCookedEvenOnce
		{
			get { return this.RecipeCondition.LastMadeDish != null && this.RecipeCondition.LastMadeDish.Recipe != null; }
		}

		/// <summary>
		/// The player can cook it now with the registered foods.
		/// </summary>
		public bool IsCooking { get { return CookingService.IsCookingForPlayer(this.Recipe); } }

		/// <summary>
		/// Every slot the recipe needs has a food set.
		/// </summary>
		public bool IsAllSlotFilled
		{
			get
			{
				int need = this.RecipeCondition.NeedFoodstuffNum();
				for (int i = 0; i < SlotNum; i++)
				{
					if (i < need && this.requiredFoods[i].IsUnlocked && this.requiredFoods[i].Food == null)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Average evaluation of the orders of this recipe.
		/// </summary>
		public Evaluation Evaluation
		{
			get { return SingletonMonoBehaviour<RecipeEvaluator>.Instance.Evaluate(this.Recipe); }
		}

		public RequiredFoodInfo GetRequiredFoodInfo(FoodReplacement replacement)
		{
			return this.requiredFoods[(int)replacement];
		}

		public ProducedFoodstuff GetSlotFood(FoodReplacement replacement)
		{
			return this.requiredFoods[(int)replacement].Food;
		}

		/// <summary>
		/// Sets a food (null clears) and the count in stock into a slot, and registers it for cooking.
		/// </summary>
		public void SetFoodToSlot(ProducedFoodstuff food, int count, FoodReplacement replacement)
		{
			var info = this.requiredFoods[(int)replacement];
			info.Food = food;
			info.Count = (food != null) ? count : 0;
			if (replacement == FoodReplacement.Secret)
			{
				this.RecipeCondition.UsedHiddenFlavor = food;
			}
			else
			{
				this.RecipeCondition.UsedFoodstuffs[(int)replacement] = food;
			}
		}

		/// <summary>
		/// The dish of this recipe on the cafe menu, or null.
		/// </summary>
		public Dish GetDishFromCafeMenu()
		{
			Dish dish;
			int index;
			if (SingletonMonoBehaviour<CafeMenu>.Instance.TryGetDish(this.Recipe, out dish, out index))
			{
				return dish;
			}
			return null;
		}

		/// <summary>
		/// Rank bonus the foods set in the slots give.
		/// </summary>
		public int GetFoodStuffBonus()
		{
			var foods = new ProducedFoodstuff[SlotNum];
			for (int i = 0; i < SlotNum; i++)
			{
				foods[i] = this.requiredFoods[i].Food;
			}
			return SingletonMonoBehaviour<DishProducer>.Instance.CalcFoodStuffBonus(foods);
		}

		/// <summary>
		/// Base-recipe tab: the registered foods, or empty slots when keepFoods is false.
		/// </summary>
		public void SetBaseRecipeInfo(bool keepFoods)
		{
			if (keepFoods)
			{
				this.LoadFoods(this.RecipeCondition.UsedFoodstuffs, this.RecipeCondition.UsedHiddenFlavor);
			}
			else
			{
				this.RegisterFoods(new ProducedFoodstuff[SlotNum], null);
			}
		}

		/// <summary>
		/// Latest-recipe tab: the foods of the dish made last.
		/// </summary>
		public void SetLatestRecipeInfo()
		{
			var dish = this.RecipeCondition.LastMadeDish;
			if (dish != null)
			{
				this.RegisterFoods(dish.UsedFoodstuffs, dish.UsedHiddenFlavor);
			}
		}

		/// <summary>
		/// Cafe-menu tab: the foods of the dish on the cafe menu.
		/// </summary>
		public void SetCafeMenuRecipeInfo()
		{
			var dish = this.GetDishFromCafeMenu();
			if (dish != null)
			{
				this.RegisterFoods(dish.UsedFoodstuffs, dish.UsedHiddenFlavor);
			}
		}

		private void RegisterFoods(ProducedFoodstuff[] foods, ProducedFoodstuff hiddenFlavor)
		{
			for (int i = 0; i < SlotNum; i++)
			{
				this.RecipeCondition.UsedFoodstuffs[i] = (foods != null && i < foods.Length) ? foods[i] : null;
			}
			this.RecipeCondition.UsedHiddenFlavor = hiddenFlavor;
			this.LoadFoods(this.RecipeCondition.UsedFoodstuffs, hiddenFlavor);
		}

		private void LoadFoods(ProducedFoodstuff[] foods, ProducedFoodstuff hiddenFlavor)
		{
			for (int i = 0; i <= SlotNum; i++)
			{
				ProducedFoodstuff food = (i < SlotNum) ? ((foods != null && i < foods.Length) ? foods[i] : null) : hiddenFlavor;
				if (food != null && food.Foodstuff == null)
				{
					food = null;
				}
				this.requiredFoods[i].Food = food;
				this.requiredFoods[i].Count = StockCount(food);
			}
		}

		private static int StockCount(ProducedFoodstuff food)
		{
			if (food == null)
			{
				return 0;
			}
			var item = SingletonMonoBehaviour<ItemInventory>.Instance.FindFoodstuff(new ItemDataFoodstuff(food, 0), false);
			return (item != null) ? item.Count : 0;
		}
	}
}
