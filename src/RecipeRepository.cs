/*
 * Holds the full recipe list assigned in the inspector and a cached subset of the cookable
 * recipes. Initialize builds that subset, and the initialized flag stops it from being rebuilt
 * when Awake and other callers both run it. GetList returns the cached subset, while
 * FindCookableAll filters the full list again on every call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BRIMELIN {
  public class RecipeRepository : SingletonMonoBehaviour<RecipeRepository> {
    #pragma warning disable 0414
    [SerializeField]
    RecipeList recipeList;

    [SerializeField]
    LocalizedTextPath unidentifiedNames;
    #pragma warning restore 0414

    /// <summary>
    /// This is set before filtering so that later Initialize calls return at once.
    /// </summary>
    bool initialized;

    // 全レシピのうち、cookableがTrueの物をこいつに登録する
    List<Recipe> cookableRecipeList;

    public void PrintAllRecipe() {
      // Each recipe is expected to have at least four slots, because slots 0 to 3 are read
      // directly.
      foreach (Recipe recipe in recipeList.list) {
        Debug.Log(
          recipe.name
          +" 名前=" + recipe.GetLocalizedName()
          +",調理可=" + recipe.cookable
          +",ランク=" + recipe.rank
          +",調理法=" + recipe.cookingMethod.GetLocalizedName()
          +",種別=" + recipe.dishCategory.GetLocalizedName()
          +",温度=" + recipe.dishTemperature.GetLocalizedName()
          +",皿=" + recipe.plate.GetLocalizedName()
          +",材料１="+ recipe.slots[0].GetSummary()
          +",材料２="+ recipe.slots[1].GetSummary()
          +",材料３="+ recipe.slots[2].GetSummary()
          +",材料４="+ recipe.slots[3].GetSummary()
        );
      }
    }

    public List<Recipe> GetList() {
      // This is null until Initialize runs, and it hands out the cached list itself, so every
      // caller shares one instance.
      return cookableRecipeList;
    }

    public List<Recipe> FindAll() {
      return recipeList.list;
    }

    public List<Recipe> FindCookableAll() {
      // This returns a new list on each call, unlike GetList.
      return recipeList.list.FindAll(recipe => recipe.cookable);
    }

    protected override void Awake() {
      base.Awake();
      Initialize();
    }

    public void Initialize() {
      if(initialized) {
        return;
      }
      initialized = true;

      // cookable = true の情報だけを抜き出しておく
      cookableRecipeList = recipeList.list.FindAll(x => {
        bool cookable = true;
        return x.cookable == cookable;
      });

    }

    // 未開放フレーバーレシピ時のテキスト
    public string GetUnidentifiedNameText(Recipe recipe) {
      // The placeholder comes from the unidentifiedNames table and uses the recipe's own name
      // TextID, so each placeholder sits under the same ID as the real name.
      return LocalizedTextRepository.Find(new LocalizedTextReference(unidentifiedNames, recipe.localizedName.TextID));
    }
  }
}
