/*
 * Keeps one RecipeCondition per recipe from the recipe store, held both in a list for ordered
 * scans and in a dictionary keyed by Recipe for lookups. Awake calls Initialize, which sets up the
 * recipe store first (taking the singleton if no reference is assigned) and then rebuilds both
 * collections through NewGame. Queries and saving walk the list. Loading maps each saved entry
 * back onto the live condition for its recipe, so NewGame must have run before OnLoad.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN {
  public class RecipeConditionRepository : SingletonMonoBehaviour<RecipeConditionRepository>, ISavedataSerializer {
    [SerializeField]
    RecipeRepository recipeRepository;

    [SerializeField]
    List<RecipeCondition> recipeConditions;

    [SerializeField]
    List<Recipe> startUnlockedRecipes;

    /// <summary>
    /// Mirrors recipeConditions entry for entry, so NewGame clears and fills both together to keep
    /// Find and the list scans in agreement.
    /// </summary>
    Dictionary<Recipe, RecipeCondition> recipeConditionDictionary;

    protected override void Awake() {
      base.Awake();
      Initialize();
    }

    public void Initialize() {
      if (recipeRepository == null) {
        recipeRepository = RecipeRepository.Instance;
      }
      // This is called even when the reference was already set; RecipeRepository.Initialize
      // returns early on repeat calls, so the cookable cache is built only once.
      recipeRepository.Initialize();

      recipeConditions = new List<RecipeCondition>();
      recipeConditionDictionary = new Dictionary<Recipe, RecipeCondition>();
      NewGame();
    }

    // ニューゲーム時に必要な初期化を行う
    public void NewGame() {
      recipeConditions.Clear();
      recipeConditionDictionary.Clear();

      // 全てのレシピを登録する
      List<Recipe> list = recipeRepository.FindAll();
      foreach (Recipe recipe2 in list) {
        RecipeCondition recipeCondition = new RecipeCondition(recipe2);
        recipeConditions.Add(recipeCondition);
        // Dictionary.Add throws an ArgumentException if the same Recipe appears twice in the full
        // list.
        recipeConditionDictionary.Add(recipe2, recipeCondition);
      }

      // This runs after every recipe is registered so that Find can locate each starting recipe; a
      // starting recipe missing from the full list is skipped rather than added.
      foreach (Recipe recipe2 in startUnlockedRecipes) {
        RecipeCondition recipeCondition = Find(recipe2);
        if (recipeCondition == null) {
          continue;
        }
        recipeCondition.UnlockAllFragment();
        recipeCondition.SetAvailable(true);
      }
    }

    public RecipeCondition Find(Recipe recipe) {
      if (recipeConditions == null) {
        return null;
      }
      RecipeCondition condition;
      recipeConditionDictionary.TryGetValue(recipe, out condition);
      return condition;
    }

    public List<Recipe> FindAvailableResipes() {
      List<Recipe> list = new List<Recipe>();
      foreach (RecipeCondition condition in recipeConditions) {
        if (!condition.Available) {
          continue;
        }
        list.Add(condition.Recipe);
      }
      return list;
    }

    //--------------------------------------------------
    // レインボーアイコン

    // リストの中でレインボーアイコンが解放されていない物があるか調べる
    public bool ExistLockFlagment(List<RecipeAndFragment> list) {
      foreach (RecipeAndFragment recipeAndFragment in list) {
        RecipeCondition recipeCondition = Find(recipeAndFragment.recipe);
        if (!recipeCondition.FragmentUnlocked(recipeAndFragment.fragmentNo)) {
          return true;
        }
      }
      return false;
    }

    // レインボーアイコンを一時的に全て開放する
    public void HiddenFlavorAllUnlock() {
      foreach (RecipeCondition recipeCondition in recipeConditions) {
        recipeCondition.HiddenFlavorAllUnlock();
      }
    }

    // 全てのレシピが利用可能になっているか？
    public bool IsAllRecipAvailabled() {
      foreach (RecipeCondition recipeCondition in recipeConditions) {
        // Recipes that cannot be cooked are ignored, so with no cookable recipes at all the result
        // is true.
        if (!recipeCondition.Recipe.cookable) {
          continue;
        }
        if (!recipeCondition.Available) {
          return false;
        }
      }

      return true;
    }

    public Savedata OnSave() {
      RecipeConditionRepositorySavedata contents = new RecipeConditionRepositorySavedata();

      Savedata.SaveDataList<RecipeConditionSavedata, RecipeCondition>(
        out contents.recipeConditions,
        recipeConditions
      );

      return contents;
    }

    public void OnLoad(Savedata ld) {
      RecipeConditionRepositorySavedata contents = ld as RecipeConditionRepositorySavedata;

      foreach (RecipeConditionSavedata recipeConditionSavedata in contents.recipeConditions) {
        if (recipeConditionSavedata == null) {
          continue;
        }
        Recipe saveRecipe;
        // A saved entry whose recipe reference no longer resolves is dropped.
        Savedata.LoadReference(out saveRecipe, recipeConditionSavedata.recipe);
        if (saveRecipe == null) {
          continue;
        }
        RecipeCondition targetCondition = Find(saveRecipe);
        // Saved values are written onto the condition that NewGame already created, so recipes
        // absent from the save keep their new-game state.
        Savedata.LoadDirect<RecipeCondition, RecipeConditionSavedata>(targetCondition, recipeConditionSavedata);
      }
    }

    public System.Type GetSavedataType() {
      return typeof(RecipeConditionRepositorySavedata);
    }
  }
}
