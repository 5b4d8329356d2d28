/*
 * Central data asset that holds the imported data lists and resolves their entries by import name.
 * Each Find method builds a lookup for its type from the matching list on its first call, keeps it
 * in a private cache field, and answers later calls from that cache. ResetDictionary drops all
 * caches at once, so the next Find for each type rebuilds from the current list contents. Several
 * lists, such as quests, helpTipsList and the cafe works evaluation lists, are exposed only as
 * fields and have no cache or Find method here.
 */
namespace BRIMELIN
{
    using System.Collections.Generic;
    using UnityEngine;

/// <summary>
/// Lets the asset be created from the editor's create menu. The public list fields are then
/// assigned in the inspector, and each Find method needs its list assigned before its first call.
/// </summary>
[CreateAssetMenu(menuName = "BRIMELIN/Data/ImprotDataDictionary")]
	public class ImportDataDictionary : ScriptableObject
	{
	  /// <summary>
	  /// Each public list is the source that its matching Find method reads when it builds its
	  /// cache. Swapping a list or editing its contents does not change a cache that is already
	  /// built until ResetDictionary is called.
	  /// </summary>
	  public FoodstuffCategoryFirstList    foodstuffCategoryFirstList;
	  public FoodstuffCategorySecondList   foodstuffCategorySecondList;
	  public TasteList                     tasteList;
	  public TasteCombinationList          tasteCombinationList;
	  public MouthfeelList                 mouthfeelList;
	  public FoodstuffList                 foodstuffList;
	  public FoodstuffAddedValueList       foodstuffAddedValueList;
	  public CookingMethodList             cookingMethodList;
	  public DishCategoryList              dishCategoryList;
	  public DishTemperatureList           dishTemperatureList;
	  public DishColorList                 dishColorList;
	  public PlateList                     plateList;
	  public DishTypeList                  dishTypeList;
	  public RecipeList                    recipeList;
	  public DishAddedValueList            dishAddedValueList;
	  public PersonalityList 				         personalityList;
	  public GustatorySenseList            gustatorySenseList;
	  public CharacterList                 characterList;
	  public EvaluationList                evaluationList;
	  public EvaluationBonusList           evaluationBonusList;
	  public TimeSlotList                  timeSlotList;
	  public CustomerTypeList              customerTypeList;
	  public FoodstuffSpawnPointList       foodstuffSpawnPointList;
      public FoodstuffSpawnRatioList       foodstuffSpawnRatioList;

      /// <summary>
      /// Has the same FoodstuffSpawnRatioList type as foodstuffSpawnRatioList, but it is a separate
      /// asset with its own cache and is read only by FindFoodstuffAddedValueRatio.
      /// </summary>
      public FoodstuffSpawnRatioList       foodstuffAddedValueRatioList;


      public PlantProductionList           plantProductionList;
      public AnimalSpawnPointList          animalSpawnPointList;
      public FieldObstacleSpawnPointList   fieldObstacleSpawnPointList;
      public FieldDropItemSpawnPointList   fieldDropItemSpawnPointList;
      /// <summary>
      /// A plain list with no lookup cache and no Find method in this class.
      /// </summary>
      public List<Quest>                   quests;
      public StaffList                     staffList;
      public StaffOperationList            staffOperationList;
      public PresentRecipeList             presentRecipeList;
      public EmotionEffectList             emotionEffectList;
      public PresentFoodstuffList          presentFoodstuffList;
      public DragonColorList               dragonColorList;
      public HelpTipsList                  helpTipsList;
      public CafeWorksPlayerEvaluationList cafeWorksPlayerEvaluationList;
      public CafeWorksStaffEvaluationList  cafeWorksStaffEvaluationList;
      public CafeWorksStaffTotalEvaluationList cafeWorksStaffTotalEvaluationList;
      public CafeWorksTotalEvaluationList  cafeWorksTotalEvaluationList;

      /// <summary>
      /// Default directory string stored with the asset. A value set in the inspector replaces this
      /// initializer for that asset.
      /// </summary>
      public string                        excelDirectory = "Assets/BRIMELIN/Game/Excel";

      /// <summary>
      /// Lookup caches, one per Find method, where null means not built yet. These are private
      /// fields without SerializeField, so Unity does not save them with the asset and they exist
      /// only in memory.
      /// </summary>
      ImportableObjectDictionary< FoodstuffCategoryFirst>  foodstuffCategoryFirstDictionary;
      ImportableObjectDictionary<FoodstuffCategorySecond>  foodstuffCategorySecondDictionary;
      ImportableObjectDictionary< Taste>                   tasteDictionary;
      ImportableObjectDictionary< TasteCombination>        tasteCombinationDictionary;
      ImportableObjectDictionary< Mouthfeel>               mouthfeelDictionary;
      ImportableObjectDictionary< Foodstuff>               foodstuffDictionary;
      ImportableObjectDictionary< FoodstuffAddedValue>     foodstuffAddedValueDictionary;
      ImportableObjectDictionary< CookingMethod>           cookingMethodDictionary;
      ImportableObjectDictionary< DishCategory>            dishCategoryDictionary;
      ImportableObjectDictionary< DishTemperature>         dishTemperatureDictionary;
      ImportableObjectDictionary< DishColor>               dishColorDictionary;
      ImportableObjectDictionary< Plate>                   plateDictionary;
      ImportableObjectDictionary< DishType>                dishTypeDictionary;
      ImportableObjectDictionary< Recipe>                  recipeDictionary;
      ImportableObjectDictionary< DishAddedValue>          dishAddedValueDictionary;
      ImportableObjectDictionary< Personality>             personalityDictionary ;
      ImportableObjectDictionary< GustatorySense>          gustatorySenseDictionary;
      ImportableObjectDictionary< Character>               characterDictionary;
      ImportableObjectDictionary< Evaluation>              evaluationDictionary;
      ImportableObjectDictionary< TimeSlot>                timeSlotDictionary;
      ImportableObjectDictionary< CustomerType>            customerTypeDictionary;
      ImportableObjectDictionary< FoodstuffSpawnPoint>     foodstuffSpawnPointDictionary;
      ImportableObjectDictionary< FoodstuffSpawnRatio>         foodstuffSpawnRatioDictionary;

      /// <summary>
      /// A second cache of FoodstuffSpawnRatio entries, built from foodstuffAddedValueRatioList. It
      /// must stay apart from foodstuffSpawnRatioDictionary, or lookups would answer from the wrong
      /// list.
      /// </summary>
      ImportableObjectDictionary<FoodstuffSpawnRatio>     foodstuffAddedValueRatioDictionary;
      ImportableObjectDictionary< PlantProduction>         plantProductionDictionary;
      ImportableObjectDictionary< AnimalSpawnPoint>        animalSpawnPointDictionary;
	  ImportableObjectDictionary< StaffOperation>		     staffOperationDictionary;
	  ImportableObjectDictionary< Staff>	     	           staffDictionary;
	  ImportableObjectDictionary< EmotionEffect > emotionEffectDictionary;
	  /// <summary>
	  /// Clears every cache so that each Find rebuilds its lookup from the current list on its next
	  /// call. A built cache is otherwise reused as it is. The lists themselves are left untouched.
	  /// </summary>
	  public void ResetDictionary()
       {
	    foodstuffCategoryFirstDictionary =null;
	    foodstuffCategorySecondDictionary=null;
	    tasteDictionary            =null;
	    tasteCombinationDictionary =null;
	    mouthfeelDictionary        =null;
	    foodstuffDictionary        =null;
	    foodstuffAddedValueDictionary=null;
	    cookingMethodDictionary    =null;
	    dishCategoryDictionary     =null;
	    dishTemperatureDictionary  =null;
	    dishColorDictionary        =null;
	    plateDictionary            =null;
	    dishTypeDictionary         =null;
	    recipeDictionary           =null;
	    dishAddedValueDictionary   =null;
	    personalityDictionary      =null;
	    gustatorySenseDictionary   =null;
	    characterDictionary        =null;
	    evaluationDictionary       =null;
	    timeSlotDictionary         =null;
	    customerTypeDictionary     =null;
	    foodstuffSpawnPointDictionary = null;
        foodstuffSpawnRatioDictionary = null;

        foodstuffAddedValueRatioDictionary = null;
        plantProductionDictionary  =null;
        animalSpawnPointDictionary =null;
	    staffOperationDictionary=null;
	    staffDictionary=null;
	    // Any cache field added to the class needs a matching line here, or that type keeps
	    // serving its old lookup after a reset.
	    emotionEffectDictionary = null;

      }


		/// <summary>
		/// Builds the mouthfeel cache from mouthfeelList on the first call only, then looks up
		/// importName in it. The Find methods below follow the same build-once pattern, each with
		/// its own list and cache. How a name that is not in the list is answered is decided by the
		/// cache's Find, not by this method.
		/// </summary>
		public Mouthfeel FindMouthfeel(string importName)
		{
			if (mouthfeelDictionary == null)
			{
				// The cache built here lasts until ResetDictionary. Entries added to mouthfeelList
				// after this point are not found until then.
				mouthfeelDictionary = mouthfeelList.MakeDictionary();
			}
			return mouthfeelDictionary.Find(importName);
		}

		/// <summary>
		/// Resolves a Taste by import name through tasteList and its own cache, which is built on
		/// the first call.
		/// </summary>
		public Taste FindTeste(string importName)
		{
			if (tasteDictionary == null)
			{
				tasteDictionary = tasteList.MakeDictionary();
			}
			return tasteDictionary.Find(importName);
		}

		/// <summary>
		/// Taste combinations use their own list and cache, separate from the Taste lookup above.
		/// </summary>
		public TasteCombination FindTasteCombination(string importName)
		{
			if (tasteCombinationDictionary == null)
			{
				tasteCombinationDictionary = tasteCombinationList.MakeDictionary();
			}
			return tasteCombinationDictionary.Find(importName);
		}

		/// <summary>
		/// Looks up FoodstuffCategoryFirst entries from foodstuffCategoryFirstList, built once and
		/// then reused.
		/// </summary>
		public FoodstuffCategoryFirst FindFoodstuffCategoryFirst(string importName)
		{
			if (foodstuffCategoryFirstDictionary == null)
			{
				foodstuffCategoryFirstDictionary = foodstuffCategoryFirstList.MakeDictionary();
			}
			return foodstuffCategoryFirstDictionary.Find(importName);
		}

		/// <summary>
		/// Looks up FoodstuffCategorySecond entries from foodstuffCategorySecondList, in a cache
		/// separate from the First categories.
		/// </summary>
		public FoodstuffCategorySecond FindFoodstuffCategorySecond(string importName)
		{
			if (foodstuffCategorySecondDictionary == null)
			{
				foodstuffCategorySecondDictionary = foodstuffCategorySecondList.MakeDictionary();
			}
			return foodstuffCategorySecondDictionary.Find(importName);
		}

		/// <summary>
		/// Unlike the other Find methods, this one filters its result. An entry whose unused flag
		/// is set is logged as an error and replaced by null, so callers get the same null as for a
		/// name with no entry. For example, a name that matches an entry marked unused logs
		/// "'&lt;entry&gt;' is unused!" and returns null.
		/// </summary>
		public Foodstuff FindFoodstuff(string importName)
		{
			if (foodstuffDictionary == null)
			{
				foodstuffDictionary = foodstuffList.MakeDictionary();
			}
			var result = foodstuffDictionary.Find(importName);
			// The unused flag is checked only when the lookup produced an entry, so a missing
			// entry passes straight through.
			if(result && result.unused)
			{
				Debug.LogErrorFormat("'{0}' is unused!",result);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns FoodstuffAddedValue entries as found, with no unused check like the one in
		/// FindFoodstuff.
		/// </summary>
		public FoodstuffAddedValue FindFoodstuffAddedValue(string importName)
		{
			if (foodstuffAddedValueDictionary == null)
			{
				foodstuffAddedValueDictionary = foodstuffAddedValueList.MakeDictionary();
			}
			return foodstuffAddedValueDictionary.Find(importName);
		}

		/// <summary>
		/// Cooking method lookup from cookingMethodList, cached after the first call.
		/// </summary>
		public CookingMethod FindCookingMethod(string importName)
		{
			if (cookingMethodDictionary == null)
			{
				cookingMethodDictionary = cookingMethodList.MakeDictionary();
			}
			return cookingMethodDictionary.Find(importName);
		}

		/// <summary>
		/// Dish category lookup backed by dishCategoryList.
		/// </summary>
		public DishCategory FindDishCategory(string importName)
		{
			if (dishCategoryDictionary == null)
			{
				dishCategoryDictionary = dishCategoryList.MakeDictionary();
			}
			return dishCategoryDictionary.Find(importName);
		}

		/// <summary>
		/// Dish temperature lookup backed by dishTemperatureList.
		/// </summary>
		public DishTemperature FindDishTemperature(string importName)
		{
			if (dishTemperatureDictionary == null)
			{
				dishTemperatureDictionary = dishTemperatureList.MakeDictionary();
			}
			return dishTemperatureDictionary.Find(importName);
		}

		/// <summary>
		/// Dish color lookup backed by dishColorList.
		/// </summary>
		public DishColor FindDishColor(string importName)
		{
			if (dishColorDictionary == null)
			{
				dishColorDictionary = dishColorList.MakeDictionary();
			}
			return dishColorDictionary.Find(importName);
		}

		/// <summary>
		/// Plate lookup backed by plateList.
		/// </summary>
		public Plate FindPlate(string importName)
		{
			if (plateDictionary == null)
			{
				plateDictionary = plateList.MakeDictionary();
			}
			return plateDictionary.Find(importName);
		}
		/// <summary>
		/// Dish type lookup backed by dishTypeList.
		/// </summary>
		public DishType FindDishType(string importName)
		{
			if (dishTypeDictionary == null)
			{
				dishTypeDictionary = dishTypeList.MakeDictionary();
			}
			return dishTypeDictionary.Find(importName);
		}

		/// <summary>
		/// Recipe lookup backed by recipeList. The recipe cache is built on the first call like the
		/// others.
		/// </summary>
		public Recipe FindRecipe(string importName)
		{
			if (recipeDictionary == null)
			{
				recipeDictionary = recipeList.MakeDictionary();
			}
			return recipeDictionary.Find(importName);
		}

		/// <summary>
		/// DishAddedValue lookup backed by dishAddedValueList, in a cache separate from
		/// FoodstuffAddedValue.
		/// </summary>
		public DishAddedValue FindDishAddedValue(string importName)
		{
			if (dishAddedValueDictionary == null)
			{
				dishAddedValueDictionary = dishAddedValueList.MakeDictionary();
			}
			return dishAddedValueDictionary.Find(importName);
		}

		/// <summary>
		/// Personality lookup backed by personalityList.
		/// </summary>
		public Personality FindPersonality(string importName)
		{
			if(personalityDictionary == null)
			{
				personalityDictionary = personalityList.MakeDictionary();
			}
			return personalityDictionary.Find(importName);
		}

		/// <summary>
		/// GustatorySense lookup backed by gustatorySenseList.
		/// </summary>
		public GustatorySense FindGustatorySense(string importName)
		{
			if(gustatorySenseDictionary == null)
			{
				gustatorySenseDictionary = gustatorySenseList.MakeDictionary();
			}
			return gustatorySenseDictionary.Find(importName);
		}
		/// <summary>
		/// Character lookup backed by characterList.
		/// </summary>
		public Character FindCharacter(string importName)
		{
			if(characterDictionary == null)
			{
				characterDictionary = characterList.MakeDictionary();
			}
			return characterDictionary.Find(importName);
		}

		/// <summary>
		/// Reads evaluationList and evaluationDictionary. evaluationBonusList has no lookup in this
		/// class.
		/// </summary>
		public Evaluation FindOrderEvaluation(string importName)
		{
            if (evaluationDictionary == null)
            {
                evaluationDictionary = evaluationList.MakeDictionary();
            }
            return evaluationDictionary.Find(importName);
		}

		/// <summary>
		/// TimeSlot lookup backed by timeSlotList.
		/// </summary>
		public TimeSlot FindTimeSlot(string importName)
		{
		  if (timeSlotDictionary == null)
		  {
		    timeSlotDictionary = timeSlotList.MakeDictionary();
		  }
		  return timeSlotDictionary.Find(importName);
  		}

		/// <summary>
		/// CustomerType lookup backed by customerTypeList.
		/// </summary>
		public CustomerType FindCustomerType(string importName)
		{
		  if (customerTypeDictionary == null)
		  {
		    customerTypeDictionary = customerTypeList.MakeDictionary();
		  }
		  return customerTypeDictionary.Find(importName);
		}

		/// <summary>
		/// FoodstuffSpawnPoint lookup backed by foodstuffSpawnPointList.
		/// </summary>
		public FoodstuffSpawnPoint FindFoodstuffSpawnPoint(string importName)
		{
      if( foodstuffSpawnPointDictionary == null )
      {
        foodstuffSpawnPointDictionary = foodstuffSpawnPointList.MakeDictionary();
      }
      return foodstuffSpawnPointDictionary.Find(importName);
    }

		/// <summary>
		/// Reads foodstuffSpawnRatioList. The added-value ratios come from
		/// FindFoodstuffAddedValueRatio, which returns the same type from a different list.
		/// </summary>
		public FoodstuffSpawnRatio FindFoodstuffSpawnRatio(string importName)
    {
      if( foodstuffSpawnRatioDictionary == null )
      {
        foodstuffSpawnRatioDictionary = foodstuffSpawnRatioList.MakeDictionary();
      }
      return foodstuffSpawnRatioDictionary.Find(importName);
    }

		/// <summary>
		/// Returns FoodstuffSpawnRatio entries, but from foodstuffAddedValueRatioList and its own
		/// cache. The same import name can therefore resolve to different entries here and in
		/// FindFoodstuffSpawnRatio.
		/// </summary>
		public FoodstuffSpawnRatio FindFoodstuffAddedValueRatio(string importName)
    {
      if( foodstuffAddedValueRatioDictionary == null )
      {
        foodstuffAddedValueRatioDictionary = foodstuffAddedValueRatioList.MakeDictionary();
      }
      return foodstuffAddedValueRatioDictionary.Find(importName);
    }


    /// <summary>
    /// PlantProduction lookup backed by plantProductionList.
    /// </summary>
    public PlantProduction FindPlantProduction(string importName)
		{
		  if (plantProductionDictionary == null)
		  {
		    plantProductionDictionary = plantProductionList.MakeDictionary();
		  }
		  return plantProductionDictionary.Find(importName);
  		}

		/// <summary>
		/// AnimalSpawnPoint lookup backed by animalSpawnPointList.
		/// </summary>
		public AnimalSpawnPoint FindAnimalSpawnPoint(string importName)
		{
      if( animalSpawnPointDictionary == null )
      {
        animalSpawnPointDictionary = animalSpawnPointList.MakeDictionary();
      }
      return animalSpawnPointDictionary.Find(importName);
    }

		/// <summary>
		/// Staff lookup backed by staffList, cached apart from staff operations.
		/// </summary>
		public Staff FindStaff(string importName)
		{
		  if (staffDictionary == null)
		  {
		    staffDictionary = staffList.MakeDictionary();
		  }
		  return staffDictionary.Find(importName);
  		}

		/// <summary>
		/// StaffOperation lookup backed by staffOperationList.
		/// </summary>
		public StaffOperation FindStaffOperation(string importName)
		{
       if (staffOperationDictionary == null)
	    {
	    	staffOperationDictionary = staffOperationList.MakeDictionary();
        }
	    return staffOperationDictionary.Find(importName);
	   }

	   /// <summary>
	   /// EmotionEffect lookup backed by emotionEffectList.
	   /// </summary>
	   public EmotionEffect FindEmotionEffect(string importName)
	   {
	     if (emotionEffectDictionary == null)
	     {
	       emotionEffectDictionary = emotionEffectList.MakeDictionary();
	     }
	     return emotionEffectDictionary.Find(importName);
	   }

  }
}
