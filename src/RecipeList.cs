using UnityEngine;

namespace BRIMELIN {
  //レシピリスト
  [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/RecipeList")]
  public class RecipeList : ImportableObjectList<Recipe> {}
}
